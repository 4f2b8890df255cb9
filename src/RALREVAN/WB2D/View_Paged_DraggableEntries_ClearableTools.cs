/*
 * Builds the paged draggable menu for a clearing tool. Create stores the tool's resource ID and
 * then builds the view from the clearable context's view configuration. Every button is enabled
 * and draggable. Enabled and disabled buttons both show that resource's clearable menu icon, so
 * their look does not depend on state.
 */
using UnityEngine;

namespace RALREVAN.WB2D
{
    public class View_Paged_DraggableEntries_ClearableTools : View_Paged_DraggableEntries_Base
    {
        string m_strToolResourceID;
        public View_Paged_DraggableEntries_ClearableTools() { }

        public void Create(int iNumEntriesToShow, int iDepth_Min, GameObject pParentObject, string strToolResourceID)
        {
            m_strToolResourceID = strToolResourceID;
            Create(iNumEntriesToShow, iDepth_Min, pParentObject, JSONData.Get.Menus_WB.Context_Clearable.ViewConfig);
        }

        protected override bool IsEnabled(int iButtonIndex)
        {
            return true;
        }

        protected override bool IsDraggable(int iButtonIndex)
        {
            return true;
        }

        protected override string GetEnabledButtonAsset(int iButtonIndex)
        {
            return ResourceSpecManager.Get.GetAsset(m_strToolResourceID, "Clearable Menu Icon");
        }

        protected override string GetDisabledButtonAsset(int iButtonIndex)
        {
            return ResourceSpecManager.Get.GetAsset(m_strToolResourceID, "Clearable Menu Icon");
        }
    }
}
