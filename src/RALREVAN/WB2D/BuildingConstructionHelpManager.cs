using UnityEngine;

namespace RALREVAN.WB2D
{
    public class BuildingConstructionHelpManager : RALREVAN.WB.BuildingConstructionHelpManager
    {
        #region static Get

        /// <summary>
        /// Set by the constructor and cleared by the finalizer of that same instance, so Get returns the most recently
        /// constructed instance.
        /// </summary>
        private static BuildingConstructionHelpManager s_instance;

        public BuildingConstructionHelpManager()
        {
            s_instance = this;
        }

        /// <summary>
        /// @warning maintenance required: ensure this is the last class in the order of creation
        /// </summary>
        public static BuildingConstructionHelpManager Get
        {
            get { return s_instance; }
        }

        ~BuildingConstructionHelpManager()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        #endregion

        /// <summary>
        /// The floating text is placed at the building's world position plus its constructing help
        /// marker, using the building's flip state to pick the flipped or unflipped marker.
        /// </summary>
        protected override Vector2 GetPositionForFloatingText(RALREVAN.WB.BuildingObject pBuilding)
        {
            return WorldView.Get.GetWorldPositionFromGridLocation(pBuilding.GridLocation)
                + RALREVAN.WB.GameUtility.GetBasePositionFromMarkerKey(pBuilding, "Help Received (Constructing)", pBuilding.Flipped);
        }
    } // end BuildingConstructionHelpManager
} // end namespace
