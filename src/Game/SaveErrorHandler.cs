/*
 * Narrows and extends the base save error handling. A world object is recorded as failed only if
 * it has a building spec, is neither a house nor a hotel, and has no interactive decoration
 * structure. Before the "L_Railroad_1" object is replaced, resource order boards are destroyed. A
 * person counts as a resident when its type number equals PersonType.Resident.
 */
using RALREVAN;
using RALREVAN.WB;
using System;
using UnityEngine;

namespace Game
{
    public class SaveErrorHandler : global::RALREVAN.WB.SaveErrorHandler
    {
        // *** Singleton ***
        private static SaveErrorHandler s_instance;

        public SaveErrorHandler()
        {
            s_instance = this;
        }

        static SaveErrorHandler() { }

        public static SaveErrorHandler Get
        {
            get { return s_instance; }
        }

        ~SaveErrorHandler()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        public override bool AddFailedWorldObjectData(string strUniqueWorldObjectID, bool bFlipped, Vector2i vGridLocation)
        {
            BuildingSpec pBuildingSpec = WorldObjectSpecManager.Get.GetBuildingSpec(strUniqueWorldObjectID);
            // Objects without a building spec, houses and hotels, and specs with a non-empty
            // InteractiveDecorationStructure all return false without reaching the base method.
            if (pBuildingSpec != null
                && !HouseHotelProgressionManager.Get.IsWorldObjectIDAHouseOrHotel(strUniqueWorldObjectID)
                && String.IsNullOrEmpty(pBuildingSpec.InteractiveDecorationStructure))
            {
                return base.AddFailedWorldObjectData(strUniqueWorldObjectID, bFlipped, vGridLocation);
            }
            return false;
        }

        protected override void ReplaceFailedWorldObject(FailedObjectData pObjectData)
        {
            if (pObjectData.UniqueWorldObjectID == "L_Railroad_1")
            {
                // The boards are destroyed before the base replacement runs. Any other ID goes
                // straight to the base.
                ResourceOrderBoardManager.Get.DestroyResourceOrderBoards();
            }
            base.ReplaceFailedWorldObject(pObjectData);
        }

        protected override bool IsPersonResident(int iPersonType)
        {
            return iPersonType == (int)PersonType.Resident;
        }
    }
}
