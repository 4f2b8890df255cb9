/*
 * Shows a small context menu of Flip, Confirm and Cancel buttons for a restore-building tool and
 * forwards each click to that tool. The constructor builds the root object first and then creates
 * every button under it, so that moving the root moves them all. The tool owner keeps the menu in
 * sync by calling SetPosition when the anchor grid cell changes, UpdateConfirmButtonStatus when
 * placement validity changes, and Notify_WorldViewChanged when the view zooms. Each button's
 * offset from the root is blended between two tuned layouts according to the current world scale.
 */
using UnityEngine;
using System;
using RALREVAN.WB;
using RALREVAN.TK2D;

using TK2D = RALREVAN.TK2D;
using GU = RALREVAN.WB.GameUtility;
using Math=RALREVAN.Util.Math;

namespace RALREVAN.WB2D
{
	public class ToolContextMenu_RestoreBuilding : TK2D.Menu_Base
	{
		#region ---------- Member Variables ----------
		
		/// <summary>
		/// Parent of every button and decal. SetPosition moves this object alone, and the buttons
		/// follow because they are children of it.
		/// </summary>
		private GameObject m_pRootObject;
		/// <summary>
		/// Left unassigned when the constructor is called with bAllowFlip false. SetButtonPositions
		/// checks it for null for that reason.
		/// </summary>
		private TK2D.Button m_pButton_Flip;
		private tk2dSprite m_pSprite_Decal_Flip;
		private TK2D.Button m_pButton_Confirm;
		private tk2dSprite m_pSprite_Decal_Confirm;
		private TK2D.Button m_pButton_Cancel;
		private tk2dSprite m_pSprite_Decal_Cancel;
		/// <summary>
		/// Receives the Flip, Confirm and Cancel actions. The Cancel path reaches it through the
		/// protected Tool property so that subclasses can use it too.
		/// </summary>
		private Tool_RestoreBuilding m_pTool;
		
		#endregion
		
		
		#region ---------- Constructors/Destructors ----------
		
		public ToolContextMenu_RestoreBuilding(Tool_RestoreBuilding pTool, bool bAllowFlip)
			: base()
		{
			m_pTool = pTool;
			
			// Create must run before PositionParent is read. m_pRootObject in turn must be set
			// before CreateButton runs, because CreateButton parents every button to its
			// transform.
			Create(	"Restore Object Tool Menu",
                 	SpriteDepths.Get.Menu_ToolContextMenu_RestoreBuilding_MinDepth					);
			
			m_pRootObject = this.PositionParent;
			
			JSON_Menus_WB.JSON_Context_PlaceObject pJSON = JSONData.Get.Menus_WB.Context_PlaceObject;
			
			if (bAllowFlip)
			{
				CreateButton(	out m_pButton_Flip,
                             	out m_pSprite_Decal_Flip,
                             	OnClick_Flip,
                             	pJSON.Asset_Button_Decal_Flip	);
			}
			
			CreateButton(	out m_pButton_Confirm,
                         	out m_pSprite_Decal_Confirm,
                         	OnClick_Confirm,
                         	pJSON.Asset_Button_Decal_Confirm);
			
			CreateButton(	out m_pButton_Cancel,
                         	out m_pSprite_Decal_Cancel,
                         	OnClick_Cancel,
                         	pJSON.Asset_Button_Decal_Cancel	);
			
			// Subclasses can override ShouldEnableCancelButton to grey the Cancel button out. Its
			// normal sprite and its decal switch to the alternate material, and its collider is
			// disabled so it cannot be clicked.
			if (!ShouldEnableCancelButton())
			{
				((tk2dBaseSprite)m_pButton_Cancel.GetNormalSprite()).SwitchToAlternateMaterial();
				m_pButton_Cancel.DisableCollider();
				
				m_pSprite_Decal_Cancel.SwitchToAlternateMaterial();
			}
			
			// Places the buttons for the world scale in effect at creation. Later scale changes
			// reposition them again through Notify_WorldViewChanged.
			SetButtonPositions();
		}
		
		#endregion
		
		
		#region ---------- Properties ----------
		
		protected Tool_RestoreBuilding Tool { get { return m_pTool; } }
		
		#endregion
		
		
		#region ---------- Public Functions ----------
		
		/// <summary>
		/// Shows the Confirm button and its decal, then enables or greys out the button based on
		/// whether placement is valid. Both branches set the collider and both materials
		/// explicitly, so the status can flip back and forth repeatedly.
		/// </summary>
		public void UpdateConfirmButtonStatus(bool bCanPlaceHere)
		{
			m_pButton_Confirm.Show();
			m_pSprite_Decal_Confirm.Show();
			
			if (!bCanPlaceHere)
			{
				m_pButton_Confirm.DisableCollider();
				((tk2dBaseSprite)m_pButton_Confirm.GetNormalSprite()).SwitchToAlternateMaterial();
				m_pSprite_Decal_Confirm.SwitchToAlternateMaterial();
			}
			else
			{
				m_pButton_Confirm.EnableCollider();
				((tk2dBaseSprite)m_pButton_Confirm.GetNormalSprite()).SwitchToBaseMaterial();
				m_pSprite_Decal_Confirm.SwitchToBaseMaterial();
			}
		}
		
		/// <summary>
		/// Converts the grid cell to a screen position through WorldView and moves only the root,
		/// which carries every button along with it.
		/// </summary>
		public void SetPosition(Vector2 vGridLocation)
		{
			m_pRootObject.transform.SetPositionXY(WorldView.Get.GetScreenPositionFromGridLocation(vGridLocation));
		}
		
		public void Notify_WorldViewChanged()
		{
			SetButtonPositions();
		}
		
		/// <summary>
		/// Stops tracked coroutines first. It then destroys the buttons and decals before the root
		/// object that parents them, and finally lets the base menu finish its own teardown.
		/// </summary>
		public override void Destroy()
		{
			StopAllTrackedCoroutines();

			MTLTK2D.SafeDestroy(ref m_pButton_Flip);
			MTLTK2D.SafeDestroy(ref m_pButton_Confirm);
			MTLTK2D.SafeDestroy(ref m_pButton_Cancel);
			
			MTLTK2D.SafeDestroy(ref m_pSprite_Decal_Flip);
			MTLTK2D.SafeDestroy(ref m_pSprite_Decal_Confirm);
			MTLTK2D.SafeDestroy(ref m_pSprite_Decal_Cancel);
			
			MTLTK2D.SafeDestroy(ref m_pRootObject);
			
			base.Destroy();
		}
		
		#endregion
		
		
		#region ---------- Virtual Functions ----------
		
		protected virtual bool ShouldEnableCancelButton() { return true; }
		
		#endregion
		
		
		#region ---------- Private Functions ----------
		
		/// <summary>
		/// Cancels the tool's placement and then deactivates every tool except the world editor, so
		/// the menu's owner is shut down as well.
		/// </summary>
		protected virtual void OnClick_Cancel(tk2dUIItem pItem)
		{
			Tool.CancelPlacement();

			ToolManager.Get.DeactivateAllToolsExcept<Tool_WorldEditor>();
		}
		
		/// <summary>
		/// Builds one button from the shared normal and pressed assets, parented to the root, with
		/// pEvent as its click handler. The decal sprite is created only when strDecalAsset is
		/// non-empty. Otherwise pSprite is null, and callers that use the decal must allow for
		/// that.
		/// </summary>
		private void CreateButton(out TK2D.Button pButton, out tk2dSprite pSprite, Action<tk2dUIItem> pEvent, string strDecalAsset)
		{
			JSON_Menus_WB.JSON_Context_PlaceObject pJSON = JSONData.Get.Menus_WB.Context_PlaceObject;
			
			pButton = TK2DFactory.Get.CreateButton(	null,
                                                 	pJSON.Asset_Button_Normal,
                                                 	pJSON.Asset_Button_Pressed,
                                                 	null,
                                                 	null,
                                                 	16,
                                                 	null,
                                                 	null,
                                                 	null,
                                                 	null,
                                                 	pEvent,
                                                 	m_pRootObject.transform						);
			
			if (!string.IsNullOrEmpty(strDecalAsset))
			{
				pSprite = TK2DFactory.Get.CreateSprite(	null,
                                                      	strDecalAsset,
                                     					-1,
                                                      	pButton.transform								);
				
				((tk2dBaseSprite)pSprite).SetPositionXY(0, 0);
				
				// Registers the decal's transform with the button under the "Default" key, next to
				// the button's own sprites.
				pButton.RegisterAnimation("Default", pSprite.transform);
			}
			else
			{
				pSprite = null;
			}
		}
		
		private void SetButtonPositions()
		{
			JSON_Menus_WB.JSON_Context_PlaceObject pJSON = JSONData.Get.Menus_WB.Context_PlaceObject;
			
			// Derives a 0 to 1 ratio from the current world scale against the tuned minimum and
			// maximum world scales. That ratio then selects a point between each button's
			// min-scale and max-scale offsets.
			float fRatio = Math.GetInterpolatedValue(	0,
                                                   		1,
													  	JSONData.Get.Tuning_WB.WorldView.MinWorldScale.Float,
													  	JSONData.Get.Tuning_WB.WorldView.MaxWorldScale.Float,
													  	WorldView.Get.GetWorldScale()								);
			
			if (m_pButton_Flip != null)
			{
				SetButtonPosition(	m_pButton_Flip,
                                  	pJSON.ButtonPositions_MinWorldScale.Offset_FlipButton.V2,
                                  	pJSON.ButtonPositions_MaxWorldScale.Offset_FlipButton.V2,
                                  	fRatio																);
			}
			
			if (m_pButton_Confirm != null)
			{
				SetButtonPosition(	m_pButton_Confirm,
                                  	pJSON.ButtonPositions_MinWorldScale.Offset_ConfirmButton.V2,
                                  	pJSON.ButtonPositions_MaxWorldScale.Offset_ConfirmButton.V2,
                                  	fRatio																);
			}
			
			if (m_pButton_Cancel != null)
			{
				SetButtonPosition(	m_pButton_Cancel,
                                  	pJSON.ButtonPositions_MinWorldScale.Offset_CancelButton.V2,
                                  	pJSON.ButtonPositions_MaxWorldScale.Offset_CancelButton.V2,
                                  	fRatio																);
			}
		}
		
		/// <summary>
		/// Blends the two offsets by fRatio through the shared interpolation helper, passing true
		/// as its last option, and applies the result to the button's X and Y.
		/// </summary>
		private void SetButtonPosition(TK2D.Button pButton, Vector2 vMinPosition, Vector2 vMaxPosition, float fRatio)
		{
			Vector2 vPosition = Math.GetInterpolatedVectorPosition(	vMinPosition,
                                                              		vMaxPosition,
                                                              		fRatio,
                                                              		true				);
			
			pButton.SetPositionXY(vPosition);
		}
		
		private void OnClick_Flip(tk2dUIItem pItem)
		{
			m_pTool.FlipObject();
		}
		
		/// <summary>
		/// Confirms through the tool and then deactivates every tool except the world editor, which
		/// closes this menu's owner the same way Cancel does.
		/// </summary>
		private void OnClick_Confirm(tk2dUIItem pItem)
		{
			m_pTool.ConfirmPlacement();
			
			ToolManager.Get.DeactivateAllToolsExcept<Tool_WorldEditor>();
		}
		
		#endregion
	}
}
