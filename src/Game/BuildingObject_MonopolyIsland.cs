/*
 * Shows house and hotel decals on a property board. Object IDs such as R_House_C03_H02 are parsed
 * into a color, a property and a hotel flag. Add and remove notifications update a per-ID count,
 * then show or hide decals named like C03_P02_House1 or C03_P02_Hotel. A house and its hotel are
 * paired through HouseHotelProgressionManager. House decals are shown on add only while the paired
 * hotel count is zero. ResetHousesAndHotels clears the counts and hides every decal.
 */
using RALREVAN;
using RALREVAN.WB;
using RALREVAN.WB2D;

using System.Collections.Generic;
using System.Text.RegularExpressions;
using Util = RALREVAN.Util;

namespace Game
{
    public class BuildingObject_MonopolyIsland : BuildingObject_Game
    {
        // HouseID, count of houses and/or hotels.
        private Dictionary<string, int> m_dct_strObjectID_to_iCount = new Dictionary<string, int>();

        /// <summary>
        /// Colors run from 1 to this value. Reset gives colors 1 and 8 only two properties each.
        /// </summary>
        private const int MAX_COLORS = 8;
        private const int MAX_PROPERTIES = 3;

        /// <summary>
        /// Each group captures a single digit after the literal 0. For example, R_House_C03_H02
        /// yields color 3 and property 2.
        /// </summary>
        private Regex m_regex_House = new Regex("R_House_C0(\\d)_H0(\\d)");
        private Regex m_regex_Hotel = new Regex("R_Hotel_C0(\\d)_H0(\\d)");

        public BuildingObject_MonopolyIsland(BuildingSpec pBuildingSpec)
            : base(pBuildingSpec)
        {
        }

        public BuildingObject_MonopolyIsland(int iMode, WorldObjectData pData)
            : base(iMode, pData)
        {
        }

        /// <summary>
        /// Every art asset stays active. Individual decals are toggled through ShowVisuals and
        /// HideVisuals instead.
        /// </summary>
        public override bool AssetIsActive(WorldObjectArtAssetSpec pAsset)
        {
            return true;
        }

        /// <summary>
        /// Example: adding 2 to R_House_C03_H02, which had no count, stores 2. With no hotel
        /// counted, C03_P02_House1 and C03_P02_House2 are shown.
        /// </summary>
        public void Notify_HouseOrHotelAdded(string strWorldObjectID, int iNumAdded)
        {
            // An ID with no entry counts as 0.
            int iCurCount = m_dct_strObjectID_to_iCount.TryGetValueOrReturnDefault(strWorldObjectID);
            iCurCount += iNumAdded;
            m_dct_strObjectID_to_iCount[strWorldObjectID] = iCurCount;

            int iColor1To8, iProperty1To3;
            bool bHotel;
            GetPropertyInfo(strWorldObjectID, out iColor1To8, out iProperty1To3, out bHotel);

            if (bHotel)
            {
                // A hotel replaces the four house decals with the single hotel decal, whatever the
                // hotel count is.
                for (int i = 1; i <= 4; ++i)
                    HideVisuals(GetDecalID(iColor1To8, iProperty1To3, i));

                ShowVisuals(GetDecalID(iColor1To8, iProperty1To3, 5));
            }
            else
            {
                string strHotelID = HouseHotelProgressionManager.Get.GetHotelIDForProgressionID(
                                        HouseHotelProgressionManager.Get.GetProgressionIDForHouseID(strWorldObjectID));

                int iNumHotels = m_dct_strObjectID_to_iCount.TryGetValueOrReturnDefault(strHotelID);

                // While a hotel stands, added houses are counted but not shown.
                if (iNumHotels == 0)
                {
                    for (int i = 1; i <= iCurCount; ++i)
                        ShowVisuals(GetDecalID(iColor1To8, iProperty1To3, i));
                }
            }
        }

        public void Notify_HouseOrHotelRemoved(string strWorldObjectID, int iNumRemoved)
        {
            // The count is lowered and stored before any visuals change, so the house lookup below
            // sees current numbers.
            int iCurCount = m_dct_strObjectID_to_iCount.TryGetValueOrReturnDefault(strWorldObjectID);
            iCurCount -= iNumRemoved;
            m_dct_strObjectID_to_iCount[strWorldObjectID] = iCurCount;

            int iColor1To8, iProperty1To3;
            bool bHotel;
            GetPropertyInfo(strWorldObjectID, out iColor1To8, out iProperty1To3, out bHotel);

            if (bHotel)
            {
                // The hotel decal is hidden only once the hotel count reaches zero.
                if (iCurCount == 0)
                    HideVisuals(GetDecalID(iColor1To8, iProperty1To3, 5));

                // Now show houses since it's a hotel being removed.
                string strHouseID = HouseHotelProgressionManager.Get.GetHouseIDForProgressionID(
                                        HouseHotelProgressionManager.Get.GetProgressionIDForHotelID(strWorldObjectID));

                int iNumHouses = m_dct_strObjectID_to_iCount.TryGetValueOrReturnDefault(strHouseID);
                // The paired house count is redisplayed as decals 1 through that count.
                for (int i = 1; i <= iNumHouses; ++i)
                    ShowVisuals(GetDecalID(iColor1To8, iProperty1To3, i));
            }
            else
            {
                string strHotelID = HouseHotelProgressionManager.Get.GetHotelIDForProgressionID(
                                        HouseHotelProgressionManager.Get.GetProgressionIDForHouseID(strWorldObjectID));

                int iNumHotels = m_dct_strObjectID_to_iCount.TryGetValueOrReturnDefault(strHotelID);

                if (iNumHotels == 0)
                {
                    // This hides the decals above the remaining count. For example, going from 3
                    // houses to 2 hides House3 and House4.
                    for (int i = (iCurCount + 1); i <= 4; ++i)
                        HideVisuals(GetDecalID(iColor1To8, iProperty1To3, i));
                }
            }
        }

        /// <summary>
        /// The loops visit 2 + 6×3 + 2 = 22 properties with 5 decals each, so 110 hide calls.
        /// </summary>
        public void ResetHousesAndHotels()
        {
            m_dct_strObjectID_to_iCount.Clear();

            for (int i = 1; i <= MAX_COLORS; ++i)
            {
                int iNumPropertiesForColor = ((i == 1 || i == MAX_COLORS) ? 2 : MAX_PROPERTIES);

                for (int j = 1; j <= iNumPropertiesForColor; ++j)
                {
                    for (int k = 1; k <= 5; ++k)
                        HideVisuals(GetDecalID(i, j, k));
                }
            }
        }

        // Sample ID's: R_House_C01_H01, R_Hotel_C03_H02, etc.
        private void GetPropertyInfo(string strObjectID, out int iColor1To8, out int iProperty1To3, out bool bHotel)
        {
            // Looking for a Hotel or House.
            var pMatch = m_regex_House.Match(strObjectID);

            // The house pattern is tried first; the hotel pattern only if it fails.
            if (pMatch.Success)
            {
                // House found.
                iColor1To8 = int.Parse(pMatch.Groups[1].Captures[0].ToString());
                iProperty1To3 = int.Parse(pMatch.Groups[2].Captures[0].ToString());
                bHotel = false;
            }
            else
            {
                pMatch = m_regex_Hotel.Match(strObjectID);

                if (pMatch.Success)
                {
                    // Hotel found.
                    iColor1To8 = int.Parse(pMatch.Groups[1].Captures[0].ToString());
                    iProperty1To3 = int.Parse(pMatch.Groups[2].Captures[0].ToString());
                    bHotel = true;
                }
                else
                {
                    // An ID matching neither pattern falls back to color 1, property 1, house.
                    iColor1To8 = 1;
                    iProperty1To3 = 1;
                    bHotel = false;
                }
            }
        }

        /// <summary>
        /// Example: (3, 2, 5) gives C03_P02_Hotel, and (3, 2, 1) gives C03_P02_House1. The result
        /// is a new string, so it outlives the shared builder.
        /// </summary>
        private string GetDecalID(int iColor1To8, int iProperty1To3, int iHouseOrHotel1To5)
        {
            System.Text.StringBuilder pStrBuilder = Util.Text.GetSharedStringBuilder();

            // Color
            pStrBuilder.Append("C0");
            pStrBuilder.Append(iColor1To8);

            // Property
            pStrBuilder.Append("_P0");
            pStrBuilder.Append(iProperty1To3);

            // House #
            pStrBuilder.Append("_");

            if (iHouseOrHotel1To5 == 5)
                pStrBuilder.Append("Hotel");
            else
            {
                pStrBuilder.Append("House");
                pStrBuilder.Append(iHouseOrHotel1To5);
            }

            return pStrBuilder.ToString();
        }
    }
}
