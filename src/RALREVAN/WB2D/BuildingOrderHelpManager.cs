using RALREVAN.WB;
using UnityEngine;

namespace RALREVAN.WB2D
{
    public class BuildingOrderHelpManager : RALREVAN.WB.BuildingOrderHelpManager
    {
        #region static Get

        /// <summary>
        /// Set by the constructor and cleared by the finalizer, so Get returns the most recently
        /// constructed instance.
        /// </summary>
        private static BuildingOrderHelpManager s_instance;

        public BuildingOrderHelpManager()
        {
            s_instance = this;
        }

        /// <summary>
        /// @warning maintenance required: ensure this is the last class in the order of creation
        /// </summary>
        public static BuildingOrderHelpManager Get
        {
            get { return s_instance; }
        }

        ~BuildingOrderHelpManager()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        #endregion

        /// <summary>
        /// Uses the non-constructing help marker, which matches the order help bubble rather than
        /// the construction one.
        /// </summary>
        protected override Vector2 GetPositionForFloatingText(RALREVAN.WB.BuildingObject pBuilding)
        {
            return WorldView.Get.GetWorldPositionFromGridLocation(pBuilding.GridLocation) + RALREVAN.WB.GameUtility.GetBasePositionFromMarkerKey(pBuilding, "Help Received", pBuilding.Flipped);
        }
    } // end BuildingOrderHelpManager
} // end namespace
