/*
 * Builds the paged draggable menu for an interactive decoration, or shows floating text when the
 * structure has no interactive decoration people. Button 0 shows the resource the decoration uses
 * and is enabled only while a person waits for fulfillment and empty slots existed when the menu
 * was created. Every other button shows the whistle icon and is enabled until people have been
 * called. All buttons are draggable, and the getters read the structure stored by Create.
 */
using UnityEngine;
using RALREVAN.WB;
using RALREVAN.TK2D;


namespace RALREVAN.WB2D
{
    public class View_Paged_DraggableEntries_InteractiveDecoration : View_Paged_DraggableEntries_Base
	{
		InteractiveDecorationStructure m_pStructure;
		bool m_bHasEmptyFullfillmentSlots;
        public View_Paged_DraggableEntries_InteractiveDecoration() { }

		public void Create(int iNumEntriesToShow, int iDepth_Min, GameObject pParentObject, InteractiveDecorationStructure pStructure, System.Action<int> OnBegin_Draggable, System.Action<int> OnRelease_Draggable)
		{
			m_pStructure = pStructure;
			// Taken once here, so slots that fill or empty later are not seen until the menu is
			// created again.
			m_bHasEmptyFullfillmentSlots = m_pStructure.AnyEmptyFulfillmentSlots();
			if (m_pStructure.HasInteractiveDecorationPeople())
			{
				Create(iNumEntriesToShow, iDepth_Min, pParentObject, JSONData.Get.Menus_WB.Context_Building_InteractiveDecoration.ViewConfig, null, null, OnBegin_Draggable, OnRelease_Draggable);
			}
			else
			{
				// No view is created on this path, and the text is placed at the structure's grid
				// location in the world.
				FloatingTextPresentationManager.Get.PresentText("InteractiveDecoration_NeedsPerson_" + m_pStructure.Spec.UniqueID, m_pStructure.Spec.Key_NeedsPerson.LocalizeKey(), "InteractiveDecoration_NeedsPerson", WorldView.Get.FloatingWorldTextRoot, WorldView.Get.GetWorldPositionFromGridLocation(m_pStructure.BuildingObject.GridLocation), SpriteDepths.Get.InGame_FloatingTextMinDepth);
			}
		}

        protected override bool IsEnabled(int iButtonIndex)
        {
			// Checked on every call, so losing all people disables every button, including the
			// whistle.
			if (m_pStructure.HasInteractiveDecorationPeople())
			{
				if (iButtonIndex == 0)
				{
					if (m_pStructure.HasPersonWaitingForFullfillment() && m_bHasEmptyFullfillmentSlots)
					{
						return true;
					}
				}
				else
				{
					if (!m_pStructure.HasPeopleCalled())
					{
						return true;
					}
				}
			}
			
            return false;
        }

        protected override bool IsDraggable(int iButtonIndex)
        {
            return true;
        }

        protected override string GetEnabledButtonAsset(int iButtonIndex)
        {
            if (iButtonIndex == 0)
            {
                return ResourceSpecManager.Get.GetAsset(m_pStructure.Spec.Resource, "Interactive Decoration Resource Icon");
            }
            else
            {
                return JSONData.Get.Menus_WB.Context_Building_InteractiveDecoration.Icon_Whistle;
            }
        }

        protected override string GetDisabledButtonAsset(int iButtonIndex)
        {
            if (iButtonIndex == 0)
            {
                return ResourceSpecManager.Get.GetAsset(m_pStructure.Spec.Resource, "Interactive Decoration Resource Disabled Icon");
            }
            else
            {
                return JSONData.Get.Menus_WB.Context_Building_InteractiveDecoration.Icon_Whistle;
            }
        }

        protected override void CreateEntries()
        {
            base.CreateEntries();
        }
	}
}
