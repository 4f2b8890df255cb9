using RALREVAN;
using RALREVAN.WB;
using RALREVAN.WB2D;

using System;
using System.Collections.Generic;

namespace Game
{
    /// <summary>
    /// Custom BuildingOrderManager for the game.
    /// </summary>
    public class BuildingOrderManager : RALREVAN.WB.BuildingOrderManager
    {
        private static BuildingOrderManager s_instance;

        /// <summary>
        /// This count is read from the "Global" sheet during Initialize and stays 0 until
        /// Initialize has run.
        /// </summary>
        private int m_iEmployeeOfTheMonth_NumberOfHighLevelBuildingsToConsider;

        /// <summary>
        /// Constructor.
        /// </summary>
        public BuildingOrderManager() : base()
        {
            s_instance = this;
        }

        /// <summary>
        /// Static constructor.
        /// </summary>
        static BuildingOrderManager() { }

        /// <summary>
        /// Returns a reference to the singleton instance of this class.
        /// </summary>
        public static BuildingOrderManager Get
        {
            get
            {
                return s_instance;
            }
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~BuildingOrderManager()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        public override void Initialize( Dictionary<string, List<Dictionary<string, string>>> csvProperties )
        {
            base.Initialize( csvProperties );
            // This throws if the "Global" sheet is missing or empty, so the CSV data must contain
            // at least one Global row.
            this.m_iEmployeeOfTheMonth_NumberOfHighLevelBuildingsToConsider = csvProperties[ "Global" ][ 0 ].GetInt( "EmployeeOfTheMonth : Number of High Level Buildings to Consider" );
        }

        public int GetEmployeeOfTheMonth_NumberOfHighLevelBuildingsToConsider()
        {
            return m_iEmployeeOfTheMonth_NumberOfHighLevelBuildingsToConsider;
        }

        /// <summary>
        /// Gets a list of all buildings that have orders requiring a specific UserLevel to try to accomplish.
        /// This ignores orders that require no UserLevel.
        /// </summary>
        /// <param name="iUserLevel">UserLevel to check for.</param>
        /// <returns>A list of all buildings that have orders requiring a specific UserLevel to try to accomplish. Returns null if there aren't any.</returns>
        public override List<BuildingObject> GetBuildingsWithInvalidOrders( int iUserLevel )
        {
            List<BuildingObject> lst_pBuildings = base.GetBuildingsWithInvalidOrders( iUserLevel );

            // Check if any of the buildings with invalid orders are upgradeable due to affordability.
            if ( lst_pBuildings != null )
            {
                // At user level 1, buildings whose only upgrade cost is Plants are dropped from
                // the result.
                if ( iUserLevel == 1 )
                {
                    // Do not bounce buildings that can't be upgraded due to being limited by plant quantity while at level 1. This should be an illegal state.
                    for ( int iNumBuildings = lst_pBuildings.Count, iBuilding = 0; iBuilding < iNumBuildings; ++iBuilding )
                    {
                        BuildingObject pBuildingObject = lst_pBuildings[ iBuilding ];
                        ResourceCollection pUpgradeCost = pBuildingObject.GetResourceRequirementForUpgrade();
                        List<string> lst_strResourceCodesInCost = new List<string>( pUpgradeCost.GetResourceCodes() );

                        // Only a cost made up of Plants alone matches; a cost of Plants plus any
                        // other resource keeps the building.
                        if ( lst_strResourceCodesInCost.Count == 1 && lst_strResourceCodesInCost[ 0 ] == "Plants" )
                        {
                            // Remove the building from the collection and continue the for-loop.
                            lst_pBuildings.RemoveAt( iBuilding );

                            // Both counters step back so the element that shifted into the removed
                            // slot is checked next and the loop bound stays correct.
                            --iNumBuildings;
                            --iBuilding;
                        }
                    }
                }

                // Removing every building leaves an empty list, which is turned into null to keep
                // the null-for-none contract.
                if ( lst_pBuildings.Count == 0 )
                {
                    lst_pBuildings = null;
                }
            }

            // Now return the updated list.
            return lst_pBuildings;
        }

        /// <summary>
        /// Returns a collection of possibly upgradable buildings.
        /// </summary>
        /// <returns>A new collection of possibly upgradable buildings.</returns>
        protected override List<BuildingObject> GetListOfPossiblyUpgradeableBuildings()
        {
            // Only houses and hotels are considered for upgrades, so other building types never
            // receive upgrade orders.
            return WorldObjectOrganizer.Get.GetHousesAndHotels();
        }

        /// <summary>
        /// Creates an instance of a BuildingOrderType. This supplies supported BuildingOrderType subclasses.
        /// </summary>
        /// <param name="pSpec">Spec data to use as a basis for the return object.</param>
        /// <returns>A valid BuildingOrderType-derived object.</returns>
        protected override BuildingOrderType CreateOrderType( BuildingOrderTypeSpec pSpec )
        {
            // The five TypeID strings must match those in the deserializing overload below;
            // otherwise saved orders rebuild as base types.
            string strID = pSpec.TypeID;

            if ( strID != null )
            {
                switch ( strID )
                {
                    case "TheExecutive":
                        return new BuildingOrderType_TheExecutive( pSpec );

                    case "EmployeeOfTheMonth":
                        return new BuildingOrderType_EmployeeOfTheMonth( pSpec );

                    case "TheMentor":
                        return new BuildingOrderType_TheMentor( pSpec );

                    case "MiddleManager":
                        return new BuildingOrderType_MiddleManager( pSpec );

                    case "TheIntern":
                        return new BuildingOrderType_TheIntern( pSpec );
                }
            }

            // Unknown or null IDs fall back to the base factory.
            return base.CreateOrderType( pSpec );
        }

        /// <summary>
        /// Creates an instance of a BuildingOrderType from serialized data.
        /// </summary>
        /// <param name="pData">Serialized data to use as a basis for the new object.</param>
        /// <returns>A valid BuildingOrderType object.</returns>
        protected override BuildingOrderType CreateOrderType( BuildingOrderTypeData pData )
        {
            string strID = pData.TypeID;

            if ( strID != null )
            {
                switch ( strID )
                {
                    case "TheExecutive":
                        return new BuildingOrderType_TheExecutive( pData );

                    case "EmployeeOfTheMonth":
                        return new BuildingOrderType_EmployeeOfTheMonth( pData );

                    case "TheMentor":
                        return new BuildingOrderType_TheMentor( pData );

                    case "MiddleManager":
                        return new BuildingOrderType_MiddleManager( pData );

                    case "TheIntern":
                        return new BuildingOrderType_TheIntern( pData );
                }
            }

            return base.CreateOrderType( pData );
        }
    }
}
