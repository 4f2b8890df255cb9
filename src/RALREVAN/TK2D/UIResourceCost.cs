using UnityEngine;
using RALREVAN.TK2D;

namespace RALREVAN.TK2D
{
	/// <summary>
	/// Each resource is shown in the costs display as
	///		Icon, Value, Decal (sufficiency)
	/// </summary>
	/// <see cref="UIResourceCostList.PrototypeAssetEntry"/>
	public class UIResourceCost : IDestroyable
	{
		#region ------------------- Constructor

		public UIResourceCost()
		{
		}
		#endregion

		#region ------------------- Nested Classes & Enums

		#region modifers
		public RALREVANText Text_Amount { get { return m_pText_Amount; } set { m_pText_Amount = value; } }
		public Button Sprite_Icon { get { return m_pSprite_Icon; } set { m_pSprite_Icon = value; } }
		public tk2dSprite Sprite_Decal_Sufficiency { get { return m_pSprite_Decal_Sufficiency; } set { m_pSprite_Decal_Sufficiency = value; } }
		#endregion

		private class ButtonInfo 
		{
			public string ResourceID;

			public ButtonInfo (string strResourceID)
			{
				ResourceID = strResourceID;
			}
		}
		#endregion

		#region ------------------- Fields
		/// <summary>
		/// Optional text element to show the total available amount of that resource (type varies depending on context)
		/// </summary>
		RALREVANText m_pText_Amount;
		/// <summary>
		/// Attaches the resource ID to the icon button so that a click handler can read it back
		/// through GetButtonInfo.
		/// </summary>
		public void SetButtonInfo(string strResourceID)
		{
			m_pSprite_Icon.ButtonInfo = new ButtonInfo(strResourceID);
		}
		/// <summary>
		/// Assumes the item carries a Button whose ButtonInfo was set by SetButtonInfo, otherwise
		/// this throws.
		/// </summary>
		public static string GetButtonInfo(tk2dUIItem pItem)
		{
			return (pItem.GetComponent<Button>().ButtonInfo as ButtonInfo).ResourceID;
		}

		/// <summary>
		/// Optional image to display the unit of resource being collected (eg. Wood, Metal, etc.)
		/// </summary>
		Button m_pSprite_Icon;

		/// <summary>
		/// Optional image to state whether the total available is sufficient to cover a cost
		/// </summary>
		tk2dSprite m_pSprite_Decal_Sufficiency;

		/// <summary>
		/// Controll switch for whether to show the icon or not (the cost still occupies space in the layout to make it easier to match the costs to eachother naturally)
		/// </summary>
		bool m_bShowingIcon = true;
		/// <summary>
		/// This only controls whether Show displays the icon. Hide always hides it.
		/// </summary>
		public bool ShowingIcon
		{
			get { return m_bShowingIcon; }
			set { m_bShowingIcon = value; }
		}

		protected string m_strResourceCode;
		public string ResourceCode
		{
			get { return m_strResourceCode; }
			set { m_strResourceCode = value; }
		}
		#endregion

		#region ------------------- Helper Functions

		// Interface IDestoyable Implementation
		public void Destroy()
		{
			// Each reference is set to null by SafeDestroy, so the null checks elsewhere remain
			// valid after Destroy.
			RALREVANEngine.SafeDestroy(ref m_pText_Amount);
			MTLTK2D.SafeDestroy(ref m_pSprite_Icon);
			MTLTK2D.SafeDestroy(ref m_pSprite_Decal_Sufficiency);
		}

		public void SetTextAlpha(float fAlpha)
		{
			if(m_pText_Amount != null)
			{
				m_pText_Amount.SetAlpha(fAlpha);
			}
		}

		public void SetSpriteAlpha(float fAlpha)
		{
			if(m_pSprite_Icon != null)
			{
				m_pSprite_Icon.SetAlpha(fAlpha);
			}
			if(m_pSprite_Decal_Sufficiency != null)
			{
				m_pSprite_Decal_Sufficiency.SetAlpha(fAlpha);
			}
		}

		/// <summary>
		/// The icon, decal and amount text move to the given layer together, so they are always
		/// rendered by the same camera.
		/// </summary>
		public void SetRenderLayer(int iRenderLayer)
		{
			if(m_pSprite_Icon != null)
			{
				m_pSprite_Icon.gameObject.layer = iRenderLayer;
			}

			if (m_pSprite_Decal_Sufficiency != null)
			{
				m_pSprite_Decal_Sufficiency.gameObject.layer = iRenderLayer;
			}
			
			if (m_pText_Amount != null)
			{ 
				m_pText_Amount.gameObject.layer = iRenderLayer;
			}
		}


		public void Show()
		{
			if(m_bShowingIcon && m_pSprite_Icon != null)
			{
				m_pSprite_Icon.Show();
			}
			
			if (m_pSprite_Decal_Sufficiency != null)
			{
				m_pSprite_Decal_Sufficiency.Show();
			}

			if (m_pText_Amount != null)
			{ 
				m_pText_Amount.Show();
			}
		}

		public void Hide()
		{
			if(m_pSprite_Icon != null)
			{
				m_pSprite_Icon.Hide();
			}
			
			if (m_pSprite_Decal_Sufficiency != null)
			{
				m_pSprite_Decal_Sufficiency.Hide();
			}

			if (m_pText_Amount != null)
			{ 
				m_pText_Amount.Hide();
			}
		}


		#endregion
	}
}
