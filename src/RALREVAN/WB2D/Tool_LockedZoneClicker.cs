/*
 * Handles map taps while this tool is not active, to react to locked expansion zones. A tap on a
 * known locked zone opens the expansion menu when a neighbouring zone is already unlocked and the
 * player meets the tuned minimum level. Otherwise it shows floating text at the tap point about
 * the level shortfall or about the land not being connected, and the tap is consumed. Taps while
 * the world editor is open, off the map, or on unknown or unlocked zones return false and are left
 * for other handling.
 */
using RALREVAN.TK2D;
using RALREVAN.WB;
using UnityEngine;

namespace RALREVAN.WB2D
{
    public class Tool_LockedZoneClicker : Tool
    {
        //----------------------
        #region Variables
        private int m_iZoneID;
        #endregion


        #region Properties
        /// <summary>
        /// Zone id of the last tap on a known zone; it is set even when that zone turns out to be
        /// unlocked.
        /// </summary>
        protected int ZoneID { get { return m_iZoneID; } }
        #endregion


        //----------------------
        #region Event Handling
        public override bool Handle_TouchClickAtGridLocation_WhenInactive(Vector2 vTouchLocation, Vector2 vPreciseGridLocation)
        {
            // Don't allow a click when the Landmark Browser is up
            if (Menu_WorldEditor.Get.Showing)
            {
                return (false);
            }

            // Only zones known to the expansion manager and still locked consume the tap; anything
            // else, a tap off the map included, returns false so other tools can handle it.
            if (!WorldMap.Get.IsTileOnMap(vPreciseGridLocation.ToV2I()))
            {
                return (false);
            }
            int iZoneID = WorldMap.Get.GetZoneID(vPreciseGridLocation.ToV2I());
            if (WorldMapExpansionManager.Get.AllZoneIDs.Contains(iZoneID))
            {
                m_iZoneID = iZoneID;

                if (WorldMapExpansionManager.Get.IsZoneUnlocked(iZoneID) == false)
                {
                    bool bNeighborZoneAlreadyUnlocked = false;
                    // Any one unlocked neighbour is enough, so the loop stops at the first.
                    foreach (int iNeigborZoneID in WorldMap.Get.GetNeighborZonesForZoneID(iZoneID))
                    {
                        if (WorldMapExpansionManager.Get.IsZoneUnlocked(iNeigborZoneID) == true)
                        {
                            bNeighborZoneAlreadyUnlocked = true;
                            break;
                        }
                    }
                    
                    JSON_Tuning_WB2D.JSON_ExpansionLimit pLimitsJSON = JSONData.Get.Tuning_WB2D.ExpansionConfig;
                    int iPlayerLevel = WB.LevelManager.Get.GetLevel("xp", false);

                    // The level check comes before adjacency. With a minimum of 5, a level 3
                    // player tapping next to unlocked land gets the level message, while a level 7
                    // player tapping a zone with no unlocked neighbour gets the not-connected
                    // message.
                    if (bNeighborZoneAlreadyUnlocked == true && iPlayerLevel >= pLimitsJSON.UnlockedExpansion_MinimumLevel)
                    {
                        Menu_MapExpansion.Get.Create(iZoneID);
                    }
                    else if (iPlayerLevel < pLimitsJSON.UnlockedExpansion_MinimumLevel)
                    {
                        // The normal display shows the level as a number; the full experience
                        // display shows icon text beside the abbreviated XP total for that level.
                        if (WB.LevelManager.Get.ShouldDisplayFullExperience() == false)
                        {
                            string sTextToPresent = pLimitsJSON.TextKey_LevelNotMetNormal.LocalizeKey().Replace("<LEVEL>", pLimitsJSON.UnlockedExpansion_MinimumLevel.ToString());
                            FloatingTextPresentationManager.Get.PresentText("Expansion_LevelRequirementNotMet", sTextToPresent, "Expansion_LevelRequirementNotMet", WorldView.Get.FloatingWorldTextRoot, (Vector3)WorldView.Get.GetWorldPositionFromGridLocation(vPreciseGridLocation), SpriteDepths.Get.InGame_FloatingTextMinDepth);
                        }
                        else
                        {
                            string sTextToPresent = pLimitsJSON.TextKey_LevelNotMetWithIcon.LocalizeKey();
                            string sLevelAsString = LevelRequirementsManager.Get.GetExperienceRequiredForLevel(pLimitsJSON.UnlockedExpansion_MinimumLevel, "xp").GetAbbreviatedNumber();

                            FloatingTextPresentationManager.Get.PresentText("Expansion_LevelRequirementNotMet_WithIcon", sTextToPresent, "Expansion_LevelRequirementNotMet_WithIcon", WorldView.Get.FloatingWorldTextRoot, (Vector3)WorldView.Get.GetWorldPositionFromGridLocation(vPreciseGridLocation), SpriteDepths.Get.InGame_FloatingTextMinDepth);
                            FloatingTextPresentationManager.Get.PresentText("Expansion_LevelRequirementNotMetLevel", sLevelAsString, "Expansion_LevelRequirementNotMetLevel", WorldView.Get.FloatingWorldTextRoot, (Vector3)WorldView.Get.GetWorldPositionFromGridLocation(vPreciseGridLocation), SpriteDepths.Get.InGame_FloatingTextMinDepth, "xp");
                        }
                    }
                    else
                    {
                        string sTextToPresent = pLimitsJSON.TextKey_LandNotConnected.LocalizeKey();
                        FloatingTextPresentationManager.Get.PresentText("Expansion_NonAdjacentZone", sTextToPresent, "Expansion_NonAdjacentZone", WorldView.Get.FloatingWorldTextRoot, (Vector3)WorldView.Get.GetWorldPositionFromGridLocation(vPreciseGridLocation), SpriteDepths.Get.InGame_FloatingTextMinDepth);
                    }

                    // Every locked known zone consumes the tap, whichever message was shown.
                    return (true);
                }
            }

            return (false);
        }
        #endregion
    }
}
