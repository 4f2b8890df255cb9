/*
 * Builds one scrollable-menu entry that shows a single resource with its count, and opens a
 * resource details popup over that icon on touch-down. The constructor creates the entry, wraps
 * the code and count in a one-item resource collection, renders it as a cost list under the entry,
 * then adds the entry to the menu.
 */
using System;
using UnityEngine;

using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.WB;

namespace RALREVAN.WB2D
{
	/// <summary>
	/// Handles creating its TK2D menu entry when created with a resource
	/// </summary>
	public class MenuEntry_Storage_Resource : MenuEntry_Base
	{
		string								m_strResourceCode;
		UIResourceCostList					m_pResourceDisplay;

		public MenuEntry_Storage_Resource(ScrollableMenu pScrollableMenu, string strResourceCode, long iCount)
		{
			m_strResourceCode = strResourceCode;

			Create(pScrollableMenu, pScrollableMenu.ScrollableMenuConfig, pScrollableMenu.ContentObject, pScrollableMenu.Entries.Count, 2);
			SetBackgroundAsset(null, null, MenuEntry_Base.State.ALL);

			ResourceCollection pCollection = new ResourceCollection();
			pCollection.AddResourceCount(m_strResourceCode, iCount);
			// The collection holds one resource, so OnDown_Entry reads that resource's icon at
			// index 0.
			m_pResourceDisplay = new UIResourceCostList(pCollection, JSONData.Get.Menus_WB.Context_Building_Storage.EntryConfig.ResourceGrid, 3, "Inventory Icon", ParentTransform);

			pScrollableMenu.AddEntry(this);
		}

		override public void Destroy()
		{
			// The details popup is a shared singleton, closed here so it cannot outlive this
			// entry.
			Menu_ResourceDetails.Get.Destroy();
			RALREVANEngine.SafeDestroy(ref m_pResourceDisplay);

			base.Destroy();
		}

		public void OnDown_Entry()
		{
			Button pButtonResource = m_pResourceDisplay.ResourceCostList[0].Sprite_Icon;

			var pBaseMenu = ToolManager.Get.GetTool<Tool_InteractWithObject>().ContextMenu.BaseMenu as Menu_Context_Building_Storage;
			// Adds each nested local offset, from the storage context menu down to the icon
			// button, to get the icon's position.
			Vector2 vPosition = pBaseMenu.GetLocalPosition() + EntryScrollableMenu.ScrollableMenuConfig.Pos_ScrollerBorder.V2 + ParentObject.transform.GetLocalPositionXY() + m_pResourceDisplay.GetRootOffset() + m_pResourceDisplay.ParentObject.transform.GetLocalPositionXY() + pButtonResource.GetPositionXY();
			// Adds the scroll offset so the popup follows scrolled content.
			vPosition.y += EntryScrollableMenu.GetScrollOffset();

			Menu_ResourceDetails.Get.Create(pButtonResource.transform, SpriteDepths.Get.Menu_StorageContextMenu_MinDepth + 18, m_strResourceCode, Menu_ResourceDetails.Appearance.Simple);
			
			Menu_ResourceDetails.Get.UpdatePositionToFitOnScreen(vPosition);
		}
	}
}
