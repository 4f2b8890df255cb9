/*
 * Places road decals described in tuning data onto road tiles. At load, InitializeDecals picks the
 * pre-restore or post-restore decal list, depending on whether the "Bank" landmark exists and is
 * restored, and registers every entry. SwitchToPostRestore clears decals from each tile named in
 * the pre-restore list, refreshes those tiles, then registers the post-restore list. RegisterDecal
 * turns one JSON entry into a grid position, a pixel offset and a color, and hands them to the
 * road tile at that position.
 */
using RALREVAN;
using RALREVAN.WB;
using System.Collections.Generic;
using UnityEngine;
using RALREVAN.WB2D;

namespace Game
{
    public class RoadDecalManager : RALREVAN.GameComponent
    {
        // *** Singleton ***
        private static RoadDecalManager s_instance;

        public RoadDecalManager()
        {
            // The latest constructed instance becomes the one returned by Get.
            s_instance = this;
        }

        static RoadDecalManager() { }

        public static RoadDecalManager Get
        {
            get { return s_instance; }
        }

        ~RoadDecalManager()
        {
            // Only clears the shared reference if no newer instance has replaced it.
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        public void InitializeDecals()
        {
            List<JSON_Tuning_WB2D.JSON_RoadDecal> lst_pRoadDecalData = null;
            // at game load, check roads based on restored state of Bank
            BuildingObject pBankObject = WorldObjectOrganizer.Get.GetLandmarkBuilding("Bank");
            // A missing Bank landmark is treated like an unrestored one, so the pre-restore list
            // is used.
            if (pBankObject != null && pBankObject.IsRestored() == true)
            {
                lst_pRoadDecalData = JSONData.Get.Tuning_WB2D.RoadDecals_PostRestore;
            }
            else
            {
                lst_pRoadDecalData = JSONData.Get.Tuning_WB2D.RoadDecals_PreRestore;
            }

            foreach (JSON_Tuning_WB2D.JSON_RoadDecal pRoadDecalData in lst_pRoadDecalData)
            {
                RegisterDecal(pRoadDecalData);
            }
        }

        public void SwitchToPostRestore()
        {
            foreach (JSON_Tuning_WB2D.JSON_RoadDecal pRoadDecalData in JSONData.Get.Tuning_WB2D.RoadDecals_PreRestore)
            {
                // Only tiles named by pre-restore entries are cleared and refreshed. A tile named
                // by several entries is cleared and refreshed once per entry.
                Vector2i vRoadTileGridPosition = new Vector2i(pRoadDecalData.RoadTileGridPosition[0], pRoadDecalData.RoadTileGridPosition[1]);
                RoadObject_Game pTile = RALREVAN.WB.WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation(vRoadTileGridPosition) as RoadObject_Game;
                pTile.ClearRegisteredDecals();
                // fix about bad transition
                pTile.UpdateRoadSpec(pTile.Spec, pTile.TrafficPoints);
            }
            // Registration runs only after all clearing has finished, so post-restore decals on a
            // tile that also had pre-restore decals are not wiped by the loop above.
            foreach (JSON_Tuning_WB2D.JSON_RoadDecal pRoadDecalData in JSONData.Get.Tuning_WB2D.RoadDecals_PostRestore)
            {
                RegisterDecal(pRoadDecalData);
            }
        }

        private void RegisterDecal(JSON_Tuning_WB2D.JSON_RoadDecal pRoadDecalData)
        {
            // The first two elements of RoadTileGridPosition and of PixelOffset_4x become the two
            // components of the grid position and of the offset.
            Vector2i vRoadTileGridPosition = new Vector2i(pRoadDecalData.RoadTileGridPosition[0], pRoadDecalData.RoadTileGridPosition[1]);
            RoadObject_Game pRoadObject = RALREVAN.WB.WorldObjectManager.Get.GetWorldObjectWithFootprintAtGridLocation(vRoadTileGridPosition) as RoadObject_Game;
            Vector2 vOffset = new Vector2(pRoadDecalData.PixelOffset_4x[0], pRoadDecalData.PixelOffset_4x[1]);
            Color cColor;
            // A null or empty Color list falls back to white. Otherwise the list is converted with
            // ToColor.
            if (pRoadDecalData.Color != null && pRoadDecalData.Color.Count > 0)
            {
                cColor = pRoadDecalData.Color.ToColor();
            }
            else
            {
                cColor = Color.white;
            }
            pRoadObject.RegisterDecal(pRoadDecalData.DecalAsset, vOffset, cColor, pRoadDecalData.Ground);
        }
    }
}
