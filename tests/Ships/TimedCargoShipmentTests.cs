using System;
using System.IO;
using System.Linq;
using System.Reflection;
using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.WB;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
using Tests.WB;
using ResourceManager = RALREVAN.ResourceManager;
using TimedCargoShipmentPortManager = RALREVAN.WB.TimedCargoShipmentPortManager;

namespace Tests.Ships
{
    /// <summary>
    /// The harbour's timed cargo shipments in the whole game brought up by the start program's
    /// scene (offline, in a save folder of its own) from the shipped data: the harbour landmark on
    /// the map, restorable for a coin; its shipment of two parcels of Wheat (3 each, for the
    /// harbour's 3 minutes of production, 30 sc and 3 xp a parcel), 50 sc for the whole shipment,
    /// the next shipment ten minutes after one leaves.
    /// </summary>
    public class TimedCargoShipmentTests : GameTest
    {
        private const string c_strPort = "Harbor";

        public TimedCargoShipmentTests(ITestOutputHelper pOutput) : base(pOutput)
        {
        }

        [Fact]
        public void AFilledShipmentIsShippedForItsReward()
        {
            StartGame();
            // The harbour on the map is restored (its restore cost paid, its restore time passed,
            // a tap to finish): its port offers its first shipment at once.
            BuildingObject pHarbor = WorldObjectOrganizer.Get.GetLandmarkBuilding(c_strPort);
            Assert.Null(TimedCargoShipmentPortManager.Get.GetShipmentPort(c_strPort));
            Tap(pHarbor);
            Assert.True(tk2dUIManager.Press(UIItem("Button Asset_ButtonUnlock")));
            Frames(10);
            TimeManager.Get.AdvanceDebugTimeOffset(2);
            Frames(10);
            Tap(pHarbor);
            Assert.True(pHarbor.IsRestored());
            TimedCargoShipment pShipment = TimedCargoShipmentPortManager.Get.GetShipmentPort(c_strPort).CurrentShipment;
            Assert.True(pShipment.IsAvailable());
            Assert.Equal(new[] { "Wheat", "Wheat" }, pShipment.Parcels.Select(pParcel => pParcel.ResourceCode).ToArray());
            Assert.All(pShipment.Parcels, pParcel => Assert.Equal(3, pParcel.Quantity));
            ResourceManager.Get.AddResourceCount("Wheat", 6);
            long lSC = ResourceManager.Get.GetResourceCount("sc");
            long lXP = ResourceManager.Get.GetResourceCount("xp");

            // The port's menu: each parcel opened and filled with its Wheat (30 sc and 3 xp each).
            Tap(pHarbor);
            Assert.True(Menu_TimedCargoShipmentPort.Get.Showing);
            for (int i = 0; i < pShipment.Parcels.Length; ++i)
            {
                Assert.True(tk2dUIManager.Press(ParcelButton(i)));
                Frames(5);
                object pDetails = Field(Menu_TimedCargoShipmentPort.Get, "m_pParcelDetailsView");
                Assert.True(tk2dUIManager.Press(((View_TimedCargoParcelDetails)pDetails).FillButton.GetComponent<tk2dUIItem>()));
                Frames(60);
                Assert.True(pShipment.Parcels[i].Filled);
            }
            Assert.Equal(0, ResourceManager.Get.GetResourceCount("Wheat"));
            Assert.Equal(lSC + 60, ResourceManager.Get.GetResourceCount("sc"));
            Assert.Equal(lXP + 6, ResourceManager.Get.GetResourceCount("xp"));

            // The full shipment is sent for its reward (50 sc); the port's next shipment comes
            // after the time between shipments.
            Button pShip = (Button)Field(Menu_TimedCargoShipmentPort.Get, "m_pButton_ShipShipment");
            Assert.True(tk2dUIManager.Press(pShip.GetComponent<tk2dUIItem>()));
            Frames(150);
            Assert.Equal(lSC + 110, ResourceManager.Get.GetResourceCount("sc"));
            TimedCargoShipment pNext = TimedCargoShipmentPortManager.Get.GetShipmentPort(c_strPort).CurrentShipment;
            Assert.NotSame(pShipment, pNext);
            Assert.False(pNext.IsAvailable());
            TimeManager.Get.AdvanceDebugTimeOffset(600);
            Frames(5);
            Assert.True(pNext.IsAvailable());
        }

        // The player's tap on a building: the building takes the touch, and the interaction
        // tool opens its menus when it becomes selected.
        internal static void Tap(BuildingObject pBuilding)
        {
            ToolManager.Get.DeactivateActiveTools();
            Frames(2);
            bool bSelected;
            pBuilding.HandleInput_TouchDown(out bSelected);
            if (bSelected)
            {
                ToolManager.Get.GetTool<RALREVAN.WB2D.Tool_InteractWithObject>().Configure(pBuilding);
                ToolManager.Get.ActivateTool<RALREVAN.WB2D.Tool_InteractWithObject>();
            }
            Frames(10);
        }

        internal static tk2dUIItem UIItem(string strName)
        {
            return UnityEngine.Object.FindObjectsOfType<tk2dUIItem>().First(pItem => pItem.gameObject.name == strName);
        }

        private static tk2dUIItem ParcelButton(int iIndex)
        {
            System.Collections.IList lst_pViews = (System.Collections.IList)Field(Menu_TimedCargoShipmentPort.Get, "m_lst_pParcelViews");
            return ((Button)Field(lst_pViews[iIndex], "m_pButton")).GetComponent<tk2dUIItem>();
        }

        internal static object Field(object pObject, string strField)
        {
            Type pType = pObject.GetType();
            while (pType.GetField(strField, BindingFlags.NonPublic | BindingFlags.Instance) == null)
                pType = pType.BaseType;
            return pType.GetField(strField, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(pObject);
        }
    }
}
