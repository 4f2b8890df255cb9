/*
 * Builds a clickable square under a given parent transform that shows one quest objective's state
 * and reports clicks back as that objective's index. The constructor creates a root object, places
 * it from menu config and adds a background button. Configure then puts in a complete or unstarted
 * main icon through SetMainIcon, which destroys any earlier icon before creating the new one.
 * Clicks on the background call the supplied callback with the stored index, and DestroyImpl
 * releases the button and sprites before the root they hang under.
 */
using UnityEngine;
using System;

using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.WB;
using RALREVAN.Util;


namespace RALREVAN.WB
{
	/// <summary>
	/// A square showing the status of a quest objective
	/// </summary>
	public class QuestObjectiveStatusSquare : IDestroyable
	{
		#region Data Structures
		/// <summary>
		/// Local depth slots for the square's children, cast to int and passed as each child's
		/// depth: TopIcon is 0, BottomIcon 1 and Background 2. LAST follows COUNT, so it stays
		/// equal to the final slot when members are added before COUNT.
		/// </summary>
		public enum LocalSpriteDepth
		{
			TopIcon,
			BottomIcon,
			Background,
			
			/// <summary>
			/// Must remain at end
			/// </summary>
			COUNT,
			
			LAST = COUNT - 1,
		}
		#endregion // Data Structures

		#region Member Data
		GameObject m_pGameObject_Parent;
		RALREVAN.TK2D.Button m_pButton_Background;
		tk2dSprite m_pSprite_MainIcon;
		tk2dSprite m_pSprite_OverlayIcon;
		
		Action<int> m_onClick;
		int m_iObjectiveIndex;
		#endregion // Member Data

		public QuestObjectiveStatusSquare(Transform pParentTransform, Action<int> onClick, int iObjectiveIndex, int iLocalDepth)
		{
			// Every child below is parented to this root, so positioning or depth-sorting the root
			// moves the whole square together.
			m_pGameObject_Parent = MTLTK2D.Get.CreateEmptyGameObject("Root", pParentTransform.gameObject);
			m_pGameObject_Parent.transform.SetPositionXY(JSONData.Get.Menus_WB.QuestDetails.StatusSquare.Pos_ObjectiveStatusSquare.V2);
			
            // iLocalDepth places the square among its siblings, and the children's
            // LocalSpriteDepth values then order them inside it.
            m_pGameObject_Parent.transform.SetLocalDepth(iLocalDepth);
			
			// The index is kept so OnClick can report which objective this square stands for
			// without the caller keeping its own lookup.
			m_onClick = onClick;
			m_iObjectiveIndex = iObjectiveIndex;
			
			//
			// Background sprite
			//
			
			m_pButton_Background = TK2DFactory.Get.CreateButton(null,
																JSONData.Get.Menus_WB.QuestDetails.StatusSquare.Background,
																JSONData.Get.Menus_WB.QuestDetails.StatusSquare.Background,
																null,
																null,
																(int)LocalSpriteDepth.Background,
                                                                OnDown,
                                                                null,
                                                                null,
                                                                null,
                                                                OnClick,
																m_pGameObject_Parent.transform);
																
			// The button sits at the root's origin, and both icons are also placed at (0, 0), so
			// all layers share one center.
			m_pButton_Background.SetPositionXY(0.0f, 0.0f);
			// Gray tint while held gives the press feedback for the whole square.
			m_pButton_Background.SetPressedColor(UnityEngine.Color.gray);
		}
		
		
		/// <summary>
		/// Change this button to reflect the status of the passed quest objective
		/// </summary>
		/// <param name="pQuestObjective"></param>
		public virtual void Configure(QuestObjective pQuestObjective)
		{
			// Only two states are shown, so any objective that is not complete, including one
			// already under way, gets the unstarted icon.
			if (pQuestObjective.IsComplete())
			{
				SetMainIcon(JSONData.Get.Menus_WB.QuestDetails.StatusSquare.Complete_Large);
			}
			else
			{
				SetMainIcon(JSONData.Get.Menus_WB.QuestDetails.StatusSquare.Unstarted_Large);
			}
		}
		
		public void Destroy()
		{
			DestroyImpl();
		}
		
		/// <summary>
		/// Destroys all of the objects owned by this object.
		/// We do this instead of using the destructor as the destructor is called on the 
		/// FinalizerThread, which we don't have access to while running.
		/// </summary>
		public virtual void DestroyImpl()
		{
			// Children are released before the root that parents them.
			MTLTK2D.SafeDestroy(ref m_pButton_Background);
			MTLTK2D.SafeDestroy(ref m_pSprite_MainIcon);
			MTLTK2D.SafeDestroy(ref m_pSprite_OverlayIcon);
			
			
			MTLTK2D.SafeDestroy(ref m_pGameObject_Parent);
		}
		
		protected void SetMainIcon(string strAsset)
		{
			// Destroying the old sprite first means repeated Configure calls replace the icon
			// rather than stacking sprites.
			MTLTK2D.SafeDestroy(ref m_pSprite_MainIcon);
			
			m_pSprite_MainIcon = TK2DFactory.Get.CreateSprite(null,
															  strAsset,
															  (int)LocalSpriteDepth.BottomIcon,
															  m_pGameObject_Parent.transform);
															
			m_pSprite_MainIcon.SetPositionXY(0.0f, 0.0f);
		}
		
		/// <summary>
		/// Same replace-then-create pattern as SetMainIcon, but in the TopIcon slot instead of
		/// BottomIcon.
		/// </summary>
		protected void SetOverlayIcon(string strAsset)
		{
			MTLTK2D.SafeDestroy(ref m_pSprite_OverlayIcon);
			
			m_pSprite_OverlayIcon = TK2DFactory.Get.CreateSprite(null,
																 strAsset,
																 (int)LocalSpriteDepth.TopIcon,
																 m_pGameObject_Parent.transform);
																
			m_pSprite_OverlayIcon.SetPositionXY(0.0f, 0.0f);
		}
		

		private void OnDown(tk2dUIItem pItem)
		{
			
		}
		
		
		private void OnClick(tk2dUIItem pItem)
		{
			// A null callback is allowed, and clicks are then ignored.
			if (m_onClick != null)
			{
				m_onClick(m_iObjectiveIndex);
			}
		}
	} // QuestObjectiveStatusSquare
} // namespace RALREVAN.WB
