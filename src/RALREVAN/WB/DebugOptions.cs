using UnityEngine;

namespace RALREVAN.WB
{
    /// <summary>
    /// Scene singleton of the world layer's debug switches, set in the inspector. Get is null
    /// until Awake runs and after OnDestroy.
    /// </summary>
    public class DebugOptions : BaseBehaviour
    {
        private static DebugOptions s_instance = null;

        [Header("World Builder")]
        public bool AllGoodsUnlocked = false;
        public bool ShowAllGoods = false;
        public bool NoStructureRestrictions = false;
        public bool BuildingUpgradesAreInstantaneous = false;
        public bool UseOldBuildingOrderGeneration = false;
        public bool RandomIntersectionTypes = false;
        public bool SuppressLevelUpPresentation = false;
        public bool OutputAlternateCosts = false;
        public bool UseDevDebugMenu = false;

        static public DebugOptions Get { get { return s_instance; } }

        protected virtual void Awake()
        {
            s_instance = this;
        }

        protected virtual void OnDestroy()
        {
            s_instance = null;
        }
    }
}
