/*
 * Provides the game's tutorial layer on top of the engine's base tutorial manager and exposes
 * itself through a static instance. Many queries ("Should…", "Is…", "Disallow…") build a condition
 * key, often with an object, instance or inventory ID appended, and ask the base class whether a
 * script has set it. Callers register tutorial steps against selections, vault drags, button
 * contexts, road placement and the not-enough-resources menu. The matching Notify_ methods then
 * pass those steps to LogTutorialStep, which counts repeats, advances the completed-step counter
 * and sends the analytics event. ResumeTutorial runs the master director script, and a shutdown
 * counter lets it tell a finished script from one ended by Shutdown. The tutorial state, step
 * counter and per-step log counts are saved to and restored from the protobuf restore code.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RALREVAN;
using Google.Protobuf;

namespace Game
{
	//
	// Summary:
	//     The class TutorialManager defines the singleton instance of the tutorial system for the game
	//     This class is used to add game specific functionality to the base TutorialManager
	public class TutorialManager : RALREVAN.WB.TutorialManager
	{
        //
        // Typedefs
        //
        public enum TutorialState
        {
            /// <summary>
            /// WriteToRestoreCode saves this enum as an integer and ReadFromRestoreCode casts it
            /// back, so NotFinished must stay 0 and Finished 1 (it is implicitly 1) for saved games
            /// to keep their meaning. 0 is also the default value of the m_eTutorialState field, so
            /// a newly constructed manager starts in NotFinished until a restore or a skip changes
            /// it.
            /// </summary>
            NotFinished = 0,
            Finished,
        };

        //
        // Private members
        //
        private static Dictionary<TutorialStep, string> s_dct_eTutorialStep_to_strAnalyticsName = new Dictionary<TutorialStep, string>()
        {
            { TutorialStep.TutorialStep_01_0010_IntroMovieStart, "01-0010_IntroMovieStart" },
            { TutorialStep.TutorialStep_01_0020_IntroMoviePanning, "01-0020_IntroMoviePanning" },
            { TutorialStep.TutorialStep_01_0021_IntroMovieText001, "01-0021_IntroMovieText001" },
            { TutorialStep.TutorialStep_01_0022_IntroMovieText002, "01-0022_IntroMovieText002" },
            { TutorialStep.TutorialStep_01_0023_IntroMovieText003, "01-0023_IntroMovieText003" },
            { TutorialStep.TutorialStep_01_0024_IntroMovieText004, "01-0024_IntroMovieText004" },
            { TutorialStep.TutorialStep_01_0025_IntroMovieText005, "01-0025_IntroMovieText005" },
            { TutorialStep.TutorialStep_01_0030_IntroMovieDeskPhoto, "01-0030_IntroMovieDeskPhoto" },
            { TutorialStep.TutorialStep_01_0040_IntroMovieEnd, "01-0040_IntroMovieEnd" },
            { TutorialStep.TutorialStep_01_0050_FTUEFlyIn, "01-0050_FTUEFlyIn" },
            { TutorialStep.TutorialStep_01_0060_TourStart, "01-0060_TourStart" },
            { TutorialStep.TutorialStep_01_0070_DialogueAuctionHouse, "01-0070_DialogueAuctionHouse" },
            { TutorialStep.TutorialStep_01_0080_DialogueRailroad, "01-0080_DialogueRailroad" },
            { TutorialStep.TutorialStep_01_0090_DialogueMonopolyIsland, "01-0090_DialogueMonopolyIsland" },
            { TutorialStep.TutorialStep_01_0100_DialogueHomes, "01-0100_DialogueHomes" },
            { TutorialStep.TutorialStep_01_0110_DialogueImproving, "01-0110_DialogueImproving" },
            { TutorialStep.TutorialStep_01_0120_DialogueCoin, "01-0120_DialogueCoin" },
            { TutorialStep.TutorialStep_01_0130_CollectGoldCoin, "01-0130_CollectGoldCoin" },
            { TutorialStep.TutorialStep_01_0140_TourEnd, "01-0140_TourEnd" },
            { TutorialStep.TutorialStep_01_0150_FirstHouseStart, "01-0150_FirstHouseStart" },
            { TutorialStep.TutorialStep_01_0160_DismissDialogue, "01-0160_DismissDialogue" },
            { TutorialStep.TutorialStep_01_0170_OpenVaultFirstHouse, "01-0170_OpenVaultFirstHouse" },
            { TutorialStep.TutorialStep_01_0180_DragFromVaultFirstHouse, "01-0180_DragFromVaultFirstHouse" },
            { TutorialStep.TutorialStep_01_0190_BuyFirstHouse, "01-0190_BuyFirstHouse" },
            { TutorialStep.TutorialStep_01_0200_RushFirstHouse, "01-0200_RushFirstHouse" },
            { TutorialStep.TutorialStep_01_0210_UnwrapFirstHouse, "01-0210_UnwrapFirstHouse" },
            { TutorialStep.TutorialStep_01_0220_DismissDialogue, "01-0220_DismissDialogue" },
            { TutorialStep.TutorialStep_01_0230_FirstHouseComplete, "01-0230_FirstHouseComplete" },
            { TutorialStep.TutorialStep_01_0240_HarvestSeedStart, "01-0240_HarvestSeedStart" },
            { TutorialStep.TutorialStep_01_0250_DismissDialogue, "01-0250_DismissDialogue" },
            { TutorialStep.TutorialStep_01_0260_HarvestAnimationOpen, "01-0260_HarvestAnimationOpen" },
            { TutorialStep.TutorialStep_01_0270_HarvestAnimationClose, "01-0270_HarvestAnimationClose" },
            { TutorialStep.TutorialStep_01_0280_HarvestSeeds, "01-0280_HarvestSeeds" },
            { TutorialStep.TutorialStep_01_0290_HarvestSeedEnd, "01-0290_HarvestSeedEnd" },
            { TutorialStep.TutorialStep_01_0380_WaterWorksStart, "01-0380_WaterWorksStart" },
            { TutorialStep.TutorialStep_01_0390_DismissDialogue, "01-0390_DismissDialogue" },
            { TutorialStep.TutorialStep_01_0400_OpenVaultWaterWorks, "01-0400_OpenVaultWaterWorks" },
            { TutorialStep.TutorialStep_01_0410_DragFromVaultWaterWorks, "01-0410_DragFromVaultWaterWorks" },
            { TutorialStep.TutorialStep_01_0420_BuyWaterWorks, "01-0420_BuyWaterWorks" },
            { TutorialStep.TutorialStep_01_0430_DismissDialogue, "01-0430_DismissDialogue" },
            { TutorialStep.TutorialStep_01_0440_RushWaterWorks, "01-0440_RushWaterWorks" },
            { TutorialStep.TutorialStep_01_0450_UnwrapWaterWorks, "01-0450_UnwrapWaterWorks" },
            { TutorialStep.TutorialStep_01_0460_WaterWorksEnd, "01-0460_WaterWorksEnd" },
            { TutorialStep.TutorialStep_01_0470_CollectWaterStart, "01-0470_CollectWaterStart" },
            { TutorialStep.TutorialStep_01_0480_CollectWater1, "01-0480_CollectWater1" },
            { TutorialStep.TutorialStep_01_0490_CollectWater2, "01-0490_CollectWater2" },
            { TutorialStep.TutorialStep_01_0500_CollectWater3, "01-0500_CollectWater3" },
            { TutorialStep.TutorialStep_01_0510_CollectWaterEnd, "01-0510_CollectWaterEnd" },
            { TutorialStep.TutorialStep_01_0520_WaterFieldsStart, "01-0520_WaterFieldsStart" },
            { TutorialStep.TutorialStep_01_0530_DismissDialogue, "01-0530_DismissDialogue" },
            { TutorialStep.TutorialStep_01_0540_OpenSeedAnimation, "01-0540_OpenSeedAnimation" },
            { TutorialStep.TutorialStep_01_0550_CloseSeedAnimation, "01-0550_CloseSeedAnimation" },
            { TutorialStep.TutorialStep_01_0560_TapField, "01-0560_TapField" },
            { TutorialStep.TutorialStep_01_0570_WaterField1, "01-0570_WaterField1" },
            { TutorialStep.TutorialStep_01_0580_WaterField2, "01-0580_WaterField2" },
            { TutorialStep.TutorialStep_01_0590_WaterField3, "01-0590_WaterField3" },
            { TutorialStep.TutorialStep_01_0600_DismissDialogue, "01-0600_DismissDialogue" },
            { TutorialStep.TutorialStep_01_0610_WaterFieldsEnd, "01-0610_WaterFieldsEnd" },
            { TutorialStep.TutorialStep_01_0620_HouseOrdersStart, "01-0620_HouseOrdersStart" },
            { TutorialStep.TutorialStep_01_0630_DismissDialogue, "01-0630_DismissDialogue" },
            { TutorialStep.TutorialStep_01_0640_OpenFirstHouseMenu1, "01-0640_OpenFirstHouseMenu1" },
            { TutorialStep.TutorialStep_01_0650_FulfillHouseOrder1, "01-0650_FulfillHouseOrder1" },
            { TutorialStep.TutorialStep_01_0660_DismissDialogue, "01-0660_DismissDialogue" },
            { TutorialStep.TutorialStep_01_0670_OpenFirstHouseMenu2, "01-0670_OpenFirstHouseMenu2" },
            { TutorialStep.TutorialStep_01_0680_FulfillOrder2, "01-0680_FulfillOrder2" },
            { TutorialStep.TutorialStep_01_0690_HouseOrdersEnd, "01-0690_HouseOrdersEnd" },
            { TutorialStep.TutorialStep_02_0010_LevelUpTo2Start, "02-0010_LevelUpTo2Start" },
            { TutorialStep.TutorialStep_02_0020_LevelUpTo2End, "02-0020_LevelUpTo2End" },
            { TutorialStep.TutorialStep_02_0030_BuildNurseryStart, "02-0030_BuildNurseryStart" },
            { TutorialStep.TutorialStep_02_0040_DismissDialogue, "02-0040_DismissDialogue" },
            { TutorialStep.TutorialStep_02_0050_OpenVaultNursery, "02-0050_OpenVaultNursery" },
            { TutorialStep.TutorialStep_02_0060_DragFromVaultNursery, "02-0060_DragFromVaultNursery" },
            { TutorialStep.TutorialStep_02_0070_BuyNursery, "02-0070_BuyNursery" },
            { TutorialStep.TutorialStep_02_0080_BuildNursery, "02-0080_BuildNursery" },
            { TutorialStep.TutorialStep_02_0090_BuildNurseryEnd, "02-0090_BuildNurseryEnd" },
            { TutorialStep.TutorialStep_02_0100_HarvestPlantsStart, "02-0100_HarvestPlantsStart" },
            { TutorialStep.TutorialStep_02_0110_OpenNursery, "02-0110_OpenNursery" },
            { TutorialStep.TutorialStep_02_0120_QueuePlants, "02-0120_QueuePlants" },
            { TutorialStep.TutorialStep_02_0130_RushPlants, "02-0130_RushPlants" },
            { TutorialStep.TutorialStep_02_0140_Harvest1Plants, "02-0140_Harvest1Plants" },
            { TutorialStep.TutorialStep_02_0150_HarvestPlantsEnd, "02-0150_HarvestPlantsEnd" },
            { TutorialStep.TutorialStep_02_0160_HouseOrderPlantStart, "02-0160_HouseOrderPlantStart" },
            { TutorialStep.TutorialStep_02_0170_DismissDialogue, "02-0170_DismissDialogue" },
            { TutorialStep.TutorialStep_02_0180_OpenFirstHouseMenu3, "02-0180_OpenFirstHouseMenu3" },
            { TutorialStep.TutorialStep_02_0190_FulfillHouseOrder3, "02-0190_FulfillHouseOrder3" },
            { TutorialStep.TutorialStep_02_0200_HouseOrderPlantEnd, "02-0200_HouseOrderPlantEnd" },
            { TutorialStep.TutorialStep_03_0010_LevelUpTo3Start, "03-0010_LevelUpTo3Start" },
            { TutorialStep.TutorialStep_03_0020_LevelUpTo3End, "03-0020_LevelUpTo3End" },
            { TutorialStep.TutorialStep_03_0030_ElectricCompanyStart, "03-0030_ElectricCompanyStart" },
            { TutorialStep.TutorialStep_03_0040_DismissDialogue, "03-0040_DismissDialogue" },
            { TutorialStep.TutorialStep_03_0050_OpenVaultElectricCompany, "03-0050_OpenVaultElectricCompany" },
            { TutorialStep.TutorialStep_03_0055_DragFromVaultElectricCompany, "03-0055_DragFromVaultElectricCompany" },
            { TutorialStep.TutorialStep_03_0060_BuyElectricCompany, "03-0060_BuyElectricCompany" },
            { TutorialStep.TutorialStep_03_0070_BuildElectricCompany, "03-0070_BuildElectricCompany" },
            { TutorialStep.TutorialStep_03_0080_ElectricCompanyEnd, "03-0080_ElectricCompanyEnd" },
            { TutorialStep.TutorialStep_03_0090_BuildFlowerFieldStart, "03-0090_BuildFlowerFieldStart" },
            { TutorialStep.TutorialStep_03_0100_DismissDialogue, "03-0100_DismissDialogue" },
            { TutorialStep.TutorialStep_03_0110_OpenVaultFlowerField1, "03-0110_OpenVaultFlowerField1" },
            { TutorialStep.TutorialStep_03_0115_DragFromVaultFlowerField1, "03-0115_DragFromVaultFlowerField1" },
            { TutorialStep.TutorialStep_03_0120_BuildFlowerField1, "03-0120_BuildFlowerField1" },
            { TutorialStep.TutorialStep_03_0130_OpenVaultFlowerField2, "03-0130_OpenVaultFlowerField2" },
            { TutorialStep.TutorialStep_03_0135_DragFromVaultFlowerField2, "03-0135_DragFromVaultFlowerField2" },
            { TutorialStep.TutorialStep_03_0140_BuildFlowerField2, "03-0140_BuildFlowerField2" },
            { TutorialStep.TutorialStep_03_0150_BuildFlowerFieldEnd, "03-0150_BuildFlowerFieldEnd" },
            { TutorialStep.TutorialStep_03_0160_CollectElectricityStart, "03-0160_CollectElectricityStart" },
            { TutorialStep.TutorialStep_03_0170_CollectElectricity1, "03-0170_CollectElectricity1" },
            { TutorialStep.TutorialStep_03_0180_CollectElectricity2, "03-0180_CollectElectricity2" },
            { TutorialStep.TutorialStep_03_0190_CollectElectricity3, "03-0190_CollectElectricity3" },
            { TutorialStep.TutorialStep_03_0200_CollectElectricityEnd, "03-0200_CollectElectricityEnd" },
            { TutorialStep.TutorialStep_03_0210_QueueSoilStart, "03-0210_QueueSoilStart" },
            { TutorialStep.TutorialStep_03_0220_Queue1Soil, "03-0220_Queue1Soil" },
            { TutorialStep.TutorialStep_03_0230_QueueSoilEnd, "03-0230_QueueSoilEnd" },
            { TutorialStep.TutorialStep_03_0240_UpgradeDepotStart, "03-0240_UpgradeDepotStart" },
            { TutorialStep.TutorialStep_03_0250_TapDepot, "03-0250_TapDepot" },
            { TutorialStep.TutorialStep_03_0260_TapUpgradeDepot, "03-0260_TapUpgradeDepot" },
            { TutorialStep.TutorialStep_03_0270_TapGODepot, "03-0270_TapGODepot" },
            { TutorialStep.TutorialStep_03_0280_UpgradeDepotEnd, "03-0280_UpgradeDepotEnd" },
            { TutorialStep.TutorialStep_04_0010_LevelUpTo4Start, "04-0010_LevelUpTo4Start" },
            { TutorialStep.TutorialStep_04_0020_LevelUpTo4End, "04-0020_LevelUpTo4End" },
            { TutorialStep.TutorialStep_04_0030_NameYourTownStart, "04-0030_NameYourTownStart" },
            { TutorialStep.TutorialStep_04_0040_DismissDialogue, "04-0040_DismissDialogue" },
            { TutorialStep.TutorialStep_04_0050_ConfirmTownName, "04-0050_ConfirmTownName" },
            { TutorialStep.TutorialStep_04_0060_NameYourTownEnd, "04-0060_NameYourTownEnd" },
            { TutorialStep.TutorialStep_04_0070_InvestInMailboxStart, "04-0070_InvestInMailboxStart" },
            { TutorialStep.TutorialStep_04_0080_DismissDialogue, "04-0080_DismissDialogue" },
            { TutorialStep.TutorialStep_04_0090_TapMailbox, "04-0090_TapMailbox" },
            { TutorialStep.TutorialStep_04_0100_InvestInMailbox, "04-0100_InvestInMailbox" },
            { TutorialStep.TutorialStep_04_0110_RushMailbox, "04-0110_RushMailbox" },
            { TutorialStep.TutorialStep_04_0120_UnwrapMailbox, "04-0120_UnwrapMailbox" },
            { TutorialStep.TutorialStep_04_0130_DismissDialogue, "04-0130_DismissDialogue" },
            { TutorialStep.TutorialStep_04_0140_TapMailbox, "04-0140_TapMailbox" },
            { TutorialStep.TutorialStep_04_0150_TapNewMessage, "04-0150_TapNewMessage" },
            { TutorialStep.TutorialStep_04_0160_InvestInMailboxEnd, "04-0160_InvestInMailboxEnd" },
            { TutorialStep.TutorialStep_04_0170_CloseMessage, "04-0170_CloseMessage" },
            { TutorialStep.TutorialStep_04_0180_CloseMailbox, "04-0180_CloseMailbox" },
            { TutorialStep.TutorialStep_05_0010_LevelUpTo5Start, "05-0010_LevelUpTo5Start" },
            { TutorialStep.TutorialStep_05_0020_LevelUpTo5End, "05-0020_LevelUpTo5End" },
            { TutorialStep.TutorialStep_05_0030_BuildTreeFarmStart, "05-0030_BuildTreeFarmStart" },
            { TutorialStep.TutorialStep_05_0040_DismissDialogue, "05-0040_DismissDialogue" },
            { TutorialStep.TutorialStep_05_0050_OpenVaultTreeFarm, "05-0050_OpenVaultTreeFarm" },
            { TutorialStep.TutorialStep_05_0060_DragFromVaultTreeFarm, "05-0060_DragFromVaultTreeFarm" },
            { TutorialStep.TutorialStep_05_0070_BuyTreeFarm, "05-0070_BuyTreeFarm" },
            { TutorialStep.TutorialStep_05_0080_BuildTreeFarmEnd, "05-0080_BuildTreeFarmEnd" },
            { TutorialStep.TutorialStep_05_0090_ProduceWoodStart, "05-0090_ProduceWoodStart" },
            { TutorialStep.TutorialStep_05_0100_TapTreeFarm, "05-0100_TapTreeFarm" },
            { TutorialStep.TutorialStep_05_0110_WaterTreeFarm, "05-0110_WaterTreeFarm" },
            { TutorialStep.TutorialStep_05_0120_DismissDialogue, "05-0120_DismissDialogue" },
            { TutorialStep.TutorialStep_05_0130_ProduceWoodEnd, "05-0130_ProduceWoodEnd" },
            { TutorialStep.TutorialStep_05_0140_PollyIntroStart, "05-0140_PollyIntroStart" },
            { TutorialStep.TutorialStep_05_0150_TapPollyInWorld, "05-0150_TapPollyInWorld" },
            { TutorialStep.TutorialStep_05_0160_DismissDialogue, "05-0160_DismissDialogue" },
            { TutorialStep.TutorialStep_05_0170_PollyIntroEnd, "05-0170_PollyIntroEnd" },
            { TutorialStep.TutorialStep_05_0180_VisitPollyStart, "05-0180_VisitPollyStart" },
            { TutorialStep.TutorialStep_05_0190_DismissDialogue, "05-0190_DismissDialogue" },
            { TutorialStep.TutorialStep_05_0200_OpenBigArrayPolly, "05-0200_OpenBigArrayPolly" },
            { TutorialStep.TutorialStep_05_0210_OpenSocialMenuPolly, "05-0210_OpenSocialMenuPolly" },
            { TutorialStep.TutorialStep_05_0220_TapPollySocialMenu, "05-0220_TapPollySocialMenu" },
            { TutorialStep.TutorialStep_05_0230_VisitPollysTownSuccessful, "05-0230_VisitPollysTownSuccessful" },
            { TutorialStep.TutorialStep_05_0240_DismissDialogue, "05-0240_DismissDialogue" },
            { TutorialStep.TutorialStep_05_0250_DismissDialogue, "05-0250_DismissDialogue" },
            { TutorialStep.TutorialStep_05_0260_OpenPollyAuctionHouse, "05-0260_OpenPollyAuctionHouse" },
            { TutorialStep.TutorialStep_05_0270_ClosePollyAuctionHouse, "05-0270_ClosePollyAuctionHouse" },
            { TutorialStep.TutorialStep_05_0280_DismissDialogue, "05-0280_DismissDialogue" },
            { TutorialStep.TutorialStep_05_0290_TapHomeInPollysTown, "05-0290_TapHomeInPollysTown" },
            { TutorialStep.TutorialStep_05_0300_ReturnHomeSuccessful, "05-0300_ReturnHomeSuccessful" },
            { TutorialStep.TutorialStep_05_0310_DismissDialogue, "05-0310_DismissDialogue" },
            { TutorialStep.TutorialStep_05_0320_VisitPollyEnd, "05-0320_VisitPollyEnd" },
            { TutorialStep.TutorialStep_05_0330_FacebookIntroStart, "05-0330_FacebookIntroStart" },
            { TutorialStep.TutorialStep_05_0340_DismissDialogue, "05-0340_DismissDialogue" },
            { TutorialStep.TutorialStep_05_0350_TapBigArrayButton, "05-0350_TapBigArrayButton" },
            { TutorialStep.TutorialStep_05_0360_TapSocialButton, "05-0360_TapSocialButton" },
            { TutorialStep.TutorialStep_05_0370_FacebookIntroEnd, "05-0370_FacebookIntroEnd" },
            { TutorialStep.TutorialStep_05_0400_UpgradeWarehouseStart, "05-0400_UpgradeWarehouseStart" },
            { TutorialStep.TutorialStep_05_0410_TapWarehouse, "05-0410_TapWarehouse" },
            { TutorialStep.TutorialStep_05_0420_TapUpgradeWarehouse, "05-0420_TapUpgradeWarehouse" },
            { TutorialStep.TutorialStep_05_0430_TapGOWarehouse, "05-0430_TapGOWarehouse" },
            { TutorialStep.TutorialStep_05_0440_UpgradeWarehouseEnd, "05-0440_UpgradeWarehouseEnd" },
            { TutorialStep.TutorialStep_05_0450_BuildNextHouseStart, "05-0450_BuildNextHouseStart" },
            { TutorialStep.TutorialStep_05_0460_DismissDialogue, "05-0460_DismissDialogue" },
            { TutorialStep.TutorialStep_05_0470_OpenVaultNextHouse, "05-0470_OpenVaultNextHouse" },
            { TutorialStep.TutorialStep_05_0480_DragFromVaultNextHouse, "05-0480_DragFromVaultNextHouse" },
            { TutorialStep.TutorialStep_05_0490_BuyNextHouse, "05-0490_BuyNextHouse" },
            { TutorialStep.TutorialStep_05_0530_DismissDialogue, "05-0530_DismissDialogue" },
            { TutorialStep.TutorialStep_05_0540_BuildNextHouseEnd, "05-0540_BuildNextHouseEnd" },
            { TutorialStep.TutorialStep_05_0550_DailyDiceRollStart, "05-0550_DailyDiceRollStart" },
            { TutorialStep.TutorialStep_05_0560_TapDiceRollButton, "05-0560_TapDiceRollButton" },
            { TutorialStep.TutorialStep_05_0570_TouchInputDiceRoll, "05-0570_TouchInputDiceRoll" },
            { TutorialStep.TutorialStep_05_0580_DailyDiceRollEnd, "05-0580_DailyDiceRollEnd" },
            { TutorialStep.TutorialStep_05_0590_CoreLoopTrainingStart, "05-0590_CoreLoopTrainingStart" },
            { TutorialStep.TutorialStep_05_0600_DismissDialogue, "05-0600_DismissDialogue" },
            { TutorialStep.TutorialStep_05_0610_CoreLoopTrainingEnd, "05-0610_CoreLoopTrainingEnd" },
            { TutorialStep.TutorialStep_06_0010_LevelUpTo6Start, "06-0010_LevelUpTo6Start" },
            { TutorialStep.TutorialStep_06_0020_LevelUpTo6End, "06-0020_LevelUpTo6End" },
            { TutorialStep.TutorialStep_06_0030_InvestInBankStart, "06-0030_InvestInBankStart" },
            { TutorialStep.TutorialStep_06_0040_DismissDialogue, "06-0040_DismissDialogue" },
            { TutorialStep.TutorialStep_06_0050_TapBank, "06-0050_TapBank" },
            { TutorialStep.TutorialStep_06_0060_InvestInBank, "06-0060_InvestInBank" },
            { TutorialStep.TutorialStep_06_0070_UnwrapBank, "06-0070_UnwrapBank" },
            { TutorialStep.TutorialStep_06_0080_DismissDialogue, "06-0080_DismissDialogue" },
            { TutorialStep.TutorialStep_06_0090_InvestInBankEnd, "06-0090_InvestInBankEnd" },
            { TutorialStep.TutorialStep_06_0110_FreeParkingCarStart, "06-0110_FreeParkingCarStart" },
            { TutorialStep.TutorialStep_06_0120_DismissDialogue, "06-0120_DismissDialogue" },
            { TutorialStep.TutorialStep_06_0130_FreeParkingCarEnd, "06-0130_FreeParkingCarEnd" },
            { TutorialStep.TutorialStep_07_0010_LevelUpTo7Start, "07-0010_LevelUpTo7Start" },
            { TutorialStep.TutorialStep_07_0020_LevelUpTo7End, "07-0020_LevelUpTo7End" },
            { TutorialStep.TutorialStep_07_0030_AuctionHouseStart, "07-0030_AuctionHouseStart" },
            { TutorialStep.TutorialStep_07_0040_DismissDialogue, "07-0040_DismissDialogue" },
            { TutorialStep.TutorialStep_07_0050_TapAuctionHouse, "07-0050_TapAuctionHouse" },
            { TutorialStep.TutorialStep_07_0060_InvestInAuctionHouse, "07-0060_InvestInAuctionHouse" },
            { TutorialStep.TutorialStep_07_0070_UnwrapAuctionHouse, "07-0070_UnwrapAuctionHouse" },
            { TutorialStep.TutorialStep_07_0080_AuctionHouseEnd, "07-0080_AuctionHouseEnd" },
            { TutorialStep.TutorialStep_07_0090_AuctionHouseSellingStart, "07-0090_AuctionHouseSellingStart" },
            { TutorialStep.TutorialStep_07_0100_DismissDialogue, "07-0100_DismissDialogue" },
            { TutorialStep.TutorialStep_07_0110_OpenAuctionHouse, "07-0110_OpenAuctionHouse" },
            { TutorialStep.TutorialStep_07_0120_TapAuctionHouseSlot, "07-0120_TapAuctionHouseSlot" },
            { TutorialStep.TutorialStep_07_0130_CloseAuctionHouse, "07-0130_CloseAuctionHouse" },
            { TutorialStep.TutorialStep_07_0140_AuctionHouseSellingEnd, "07-0140_AuctionHouseSellingEnd" },
            { TutorialStep.TutorialStep_07_0150_NewsstandIntroStart, "07-0150_NewsstandIntroStart" },
            { TutorialStep.TutorialStep_07_0160_OpenNewsstand, "07-0160_OpenNewsstand" },
            { TutorialStep.TutorialStep_07_0170_NewsstandIntroEnd, "07-0170_NewsstandIntroEnd" },
            { TutorialStep.TutorialStep_08_0010_ReceiveInteractiveDecorationMessage, "08-0010_ReceiveInteractiveDecorationMessage" },
            { TutorialStep.TutorialStep_09_0020_TrashOrderStart, "09-0020_TrashOrderStart" },
            { TutorialStep.TutorialStep_09_0030_DismissDialogue, "09-0030_DismissDialogue" },
            { TutorialStep.TutorialStep_09_0040_OpenHouseOrderMenu, "09-0040_OpenHouseOrderMenu" },
            { TutorialStep.TutorialStep_09_0050_TrashOrderEnd, "09-0050_TrashOrderEnd" },
            { TutorialStep.TutorialStep_12_0010_RequestHouseOrderStart, "12-0010_RequestHouseOrderStart" },
            { TutorialStep.TutorialStep_12_0020_DismissDialogue, "12-0020_DismissDialogue" },
            { TutorialStep.TutorialStep_12_0030_TapHouseOrderStart, "12-0030_TapHouseOrderStart" },
            { TutorialStep.TutorialStep_12_0040_OpenHouseContextMenu, "12-0040_OpenHouseContextMenu" },
            { TutorialStep.TutorialStep_12_0050_OpenGoodContextMenu, "12-0050_OpenGoodContextMenu" },
            { TutorialStep.TutorialStep_12_0060_TapRequestHelp, "12-0060_TapRequestHelp" },
            { TutorialStep.TutorialStep_12_0080_DismissDialogue, "12-0080_DismissDialogue" },
            { TutorialStep.TutorialStep_12_0090_RequestHouseOrderComplete, "12-0090_RequestHouseOrderComplete" },
            { TutorialStep.TutorialStep_14_0010_BuildPennysParcelsStart, "14-0010_BuildPennysParcelsStart" },
            { TutorialStep.TutorialStep_14_0020_DismissDialogue, "14-0020_DismissDialogue" },
            { TutorialStep.TutorialStep_14_0030_OpenVaultPenny, "14-0030_OpenVaultPenny" },
            { TutorialStep.TutorialStep_14_0040_DragDeedFromVaultPenny, "14-0040_DragDeedFromVaultPenny" },
            { TutorialStep.TutorialStep_14_0050_BuildPennysParcelsEnd, "14-0050_BuildPennysParcelsEnd" },
            { TutorialStep.TutorialStep_99901_0010_COND_CollectFirstRentStart, "99901-0010_COND_CollectFirstRentStart" },
            { TutorialStep.TutorialStep_99901_0020_COND_DismissDialogue, "99901-0020_COND_DismissDialogue" },
            { TutorialStep.TutorialStep_99901_0030_COND_CollectFirstRentEnd, "99901-0030_COND_CollectFirstRentEnd" },
            { TutorialStep.TutorialStep_99902_0040_COND_QueueSlotUpgradeStart, "99902-0040_COND_QueueSlotUpgradeStart" },
            { TutorialStep.TutorialStep_99902_0050_COND_DismissDialogue, "99902-0050_COND_DismissDialogue" },
            { TutorialStep.TutorialStep_99902_0060_COND_QueueSlotUpgradeEnd, "99902-0060_COND_QueueSlotUpgradeEnd" },
            { TutorialStep.TutorialStep_99902_0070_COND_UnlockFreeQueueSlot, "99902-0070_COND_UnlockFreeQueueSlot" },
            { TutorialStep.TutorialStep_99902_0210_COND_ChooseDecorationStart, "99902-0210_COND_ChooseDecorationStart" },
            { TutorialStep.TutorialStep_99902_0220_COND_DismissDialogue, "99902-0220_COND_DismissDialogue" },
            { TutorialStep.TutorialStep_99902_0230_COND_ChooseDecoration, "99902-0230_COND_ChooseDecoration" },
            { TutorialStep.TutorialStep_99902_0240_COND_DismissDialogue, "99902-0240_COND_DismissDialogue" },
            { TutorialStep.TutorialStep_99902_0250_COND_ChooseDecorationEnd, "99902-0250_COND_ChooseDecorationEnd" },
            { TutorialStep.TutorialStep_99904_0190_COND_OpenCongratsMessage, "99904-0190_COND_OpenCongratsMessage" },
            { TutorialStep.TutorialStep_99904_0200_COND_ClaimCongratsMessageReward, "99904-0200_COND_ClaimCongratsMessageReward" },
            { TutorialStep.TutorialStep_99904_0210_COND_KeepLevelingStart, "99904-0210_COND_KeepLevelingStart" },
            { TutorialStep.TutorialStep_99904_0220_COND_KeepLevelingEnd, "99904-0220_COND_KeepLevelingEnd" },
            { TutorialStep.TutorialStep_99905_0010_COND_ClearingClearableStart, "99905-0010_COND_ClearingClearableStart" },
            { TutorialStep.TutorialStep_99905_0020_COND_DragToolToClearable, "99905-0020_COND_DragToolToClearable" },
            { TutorialStep.TutorialStep_99905_0030_COND_ClearableNotEnoughResources, "99905-0030_COND_ClearableNotEnoughResources" },
            { TutorialStep.TutorialStep_99905_0040_COND_DismissDialogue, "99905-0040_COND_DismissDialogue" },
            { TutorialStep.TutorialStep_99905_0050_COND_PurchaseFreeClearingTool, "99905-0050_COND_PurchaseFreeClearingTool" },
            { TutorialStep.TutorialStep_99905_0060_COND_DismissDialogue, "99905-0060_COND_DismissDialogue" },
            { TutorialStep.TutorialStep_99905_0070_COND_ClearingClearableEnd, "99905-0070_COND_ClearingClearableEnd" },
            { TutorialStep.TutorialStep_99905_0380_COND_TapConnect, "99905-0380_COND_TapConnect" },
            { TutorialStep.TutorialStep_99905_0390_COND_CloseSocialMenu, "99905-0390_COND_CloseSocialMenu" },
            { TutorialStep.TutorialStep_99905_0475_COND_CloseVaultSecondHouse, "99905-0475_COND_CloseVaultSecondHouse" },
            { TutorialStep.TutorialStep_99905_0480_COND_DragFromVaultNextHouse, "99905-0480_COND_DragFromVaultNextHouse" },
            { TutorialStep.TutorialStep_99905_0490_COND_BuyNextHouse, "99905-0490_COND_BuyNextHouse" },
            { TutorialStep.TutorialStep_99905_0500_COND_OpenNotEnoughResourcesSecondHouse, "99905-0500_COND_OpenNotEnoughResourcesSecondHouse" },
            { TutorialStep.TutorialStep_99905_0501_COND_BuyNextHouse, "99905-0501_COND_BuyNextHouse" },
            { TutorialStep.TutorialStep_99905_0502_COND_ShowIAPStore, "99905-0502_COND_ShowIAPStore" },
            { TutorialStep.TutorialStep_99905_0503_COND_TapBundle1, "99905-0503_COND_TapBundle1" },
            { TutorialStep.TutorialStep_99905_0504_COND_TapBundle2, "99905-0504_COND_TapBundle2" },
            { TutorialStep.TutorialStep_99905_0505_COND_TapBundle3, "99905-0505_COND_TapBundle3" },
            { TutorialStep.TutorialStep_99905_0506_COND_TapBundle4, "99905-0506_COND_TapBundle4" },
            { TutorialStep.TutorialStep_99905_0507_COND_TapBundle5, "99905-0507_COND_TapBundle5" },
            { TutorialStep.TutorialStep_99905_0508_COND_TapBundle6, "99905-0508_COND_TapBundle6" },
            { TutorialStep.TutorialStep_99905_0510_COND_CloseNotEnoughResourcesSecondHouse, "99905-0510_COND_CloseNotEnoughResourcesSecondHouse" },
            { TutorialStep.TutorialStep_99905_0511_COND_BuySecondHouse, "99905-0511_COND_BuySecondHouse" },
            { TutorialStep.TutorialStep_99905_0520_COND_CancelNextHouse, "99905-0520_COND_CancelNextHouse" },
            { TutorialStep.TutorialStep_99905_0520_COND_CloseVault, "99905-0520_COND_CloseVault" },
            { TutorialStep.TutorialStep_99905_0530_COND_DismissDialogue, "99905-0530_COND_DismissDialogue" },
            { TutorialStep.TutorialStep_99906_0100_COND_DisplayNotificationsPrompt, "99906-0100_COND_DisplayNotificationsPrompt" },
            { TutorialStep.TutorialStep_99906_0140_COND_TownValueStart, "99906-0140_COND_TownValueStart" },
            { TutorialStep.TutorialStep_99906_0150_COND_DismissDialogue, "99906-0150_COND_DismissDialogue" },
            { TutorialStep.TutorialStep_99906_0160_COND_TownValueEnd, "99906-0160_COND_TownValueEnd" },
            { TutorialStep.TutorialStep_99907_0180_COND_OpenPollyMessage, "99907-0180_COND_OpenPollyMessage" },
            { TutorialStep.TutorialStep_99907_0190_COND_ClaimedGift, "99907-0190_COND_ClaimedGift" },
            { TutorialStep.TutorialStep_99907_0200_COND_OpenDiceRollMessage, "99907-0200_COND_OpenDiceRollMessage" },
            { TutorialStep.TutorialStep_99908_0020_COND_InteractiveDecorationIntroStart, "99908-0020_COND_InteractiveDecorationIntroStart" },
            { TutorialStep.TutorialStep_99908_0030_COND_DismissDialogue, "99908-0030_COND_DismissDialogue" },
            { TutorialStep.TutorialStep_99908_0040_COND_OpenVaultInteractiveDecoration, "99908-0040_COND_OpenVaultInteractiveDecoration" },
            { TutorialStep.TutorialStep_99908_0050_COND_CloseVaultInteractiveDecoration, "99908-0050_COND_CloseVaultInteractiveDecoration" },
            { TutorialStep.TutorialStep_99908_0060_COND_DragDeedFromVaultInteractiveDecoration, "99908-0060_COND_DragDeedFromVaultInteractiveDecoration" },
            { TutorialStep.TutorialStep_99908_0070_COND_OpenNotEnoughResourcesInteractiveDecoration, "99908-0070_COND_OpenNotEnoughResourcesInteractiveDecoration" },
            { TutorialStep.TutorialStep_99908_0080_COND_BuyInteractiveDecoration, "99908-0080_COND_BuyInteractiveDecoration" },
            { TutorialStep.TutorialStep_99908_0090_COND_ShowIAPStore, "99908-0090_COND_ShowIAPStore" },
            { TutorialStep.TutorialStep_99908_0091_COND_TapBundle1, "99908-0091_COND_TapBundle1" },
            { TutorialStep.TutorialStep_99908_0092_COND_TapBundle2, "99908-0092_COND_TapBundle2" },
            { TutorialStep.TutorialStep_99908_0093_COND_TapBundle3, "99908-0093_COND_TapBundle3" },
            { TutorialStep.TutorialStep_99908_0094_COND_TapBundle4, "99908-0094_COND_TapBundle4" },
            { TutorialStep.TutorialStep_99908_0095_COND_TapBundle5, "99908-0095_COND_TapBundle5" },
            { TutorialStep.TutorialStep_99908_0096_COND_TapBundle6, "99908-0096_COND_TapBundle6" },
            { TutorialStep.TutorialStep_99908_0100_COND_CloseNotEnoughResourcesInteractiveDecoration, "99908-0100_COND_CloseNotEnoughResourcesInteractiveDecoration" },
            { TutorialStep.TutorialStep_99908_0110_COND_BuyInteractiveDecoration, "99908-0110_COND_BuyInteractiveDecoration" },
            { TutorialStep.TutorialStep_99908_0120_COND_CancelInteractiveDecoration, "99908-0120_COND_CancelInteractiveDecoration" },
            { TutorialStep.TutorialStep_99908_0120_COND_CloseVault, "99908-0120_COND_CloseVault" },
            { TutorialStep.TutorialStep_99908_0130_COND_DismissDialogue, "99908-0130_COND_DismissDialogue" },
            { TutorialStep.TutorialStep_99908_0140_COND_BuildInteractiveDecorationEnd, "99908-0140_COND_BuildInteractiveDecorationEnd" },
            { TutorialStep.TutorialStep_99908_0150_COND_ReceiveJoggerMessage, "99908-0150_COND_ReceiveJoggerMessage" },
            { TutorialStep.TutorialStep_99908_0160_COND_JoggerIntroStart, "99908-0160_COND_JoggerIntroStart" },
            { TutorialStep.TutorialStep_99908_0170_COND_DismissDialogue, "99908-0170_COND_DismissDialogue" },
            { TutorialStep.TutorialStep_99908_0180_COND_OpenVaultJogger, "99908-0180_COND_OpenVaultJogger" },
            { TutorialStep.TutorialStep_99908_0190_COND_CloseVaultJogger, "99908-0190_COND_CloseVaultJogger" },
            { TutorialStep.TutorialStep_99908_0200_COND_DragFromVaultJogger, "99908-0200_COND_DragFromVaultJogger" },
            { TutorialStep.TutorialStep_99908_0210_COND_OpenNotEnoughResourcesJogger, "99908-0210_COND_OpenNotEnoughResourcesJogger" },
            { TutorialStep.TutorialStep_99908_0220_COND_BuyJogger, "99908-0220_COND_BuyJogger" },
            { TutorialStep.TutorialStep_99908_0230_COND_ShowIAPStore, "99908-0230_COND_ShowIAPStore" },
            { TutorialStep.TutorialStep_99908_0240_COND_TapBundle1, "99908-0240_COND_TapBundle1" },
            { TutorialStep.TutorialStep_99908_0250_COND_TapBundle2, "99908-0250_COND_TapBundle2" },
            { TutorialStep.TutorialStep_99908_0260_COND_TapBundle3, "99908-0260_COND_TapBundle3" },
            { TutorialStep.TutorialStep_99908_0270_COND_TapBundle4, "99908-0270_COND_TapBundle4" },
            { TutorialStep.TutorialStep_99908_0280_COND_TapBundle5, "99908-0280_COND_TapBundle5" },
            { TutorialStep.TutorialStep_99908_0290_COND_TapBundle6, "99908-0290_COND_TapBundle6" },
            { TutorialStep.TutorialStep_99908_0300_COND_CloseNotEnoughResourcesJogger, "99908-0300_COND_CloseNotEnoughResourcesJogger" },
            { TutorialStep.TutorialStep_99908_0310_COND_BuyJogger, "99908-0310_COND_BuyJogger" },
            { TutorialStep.TutorialStep_99908_0320_COND_CancelJogger, "99908-0320_COND_CancelJogger" },
            { TutorialStep.TutorialStep_99908_0320_COND_CloseVault, "99908-0320_COND_CloseVault" },
            { TutorialStep.TutorialStep_99908_0330_COND_DismissDialogue, "99908-0330_COND_DismissDialogue" },
            { TutorialStep.TutorialStep_99908_0340_COND_JoggerIntroEnd, "99908-0340_COND_JoggerIntroEnd" },
            { TutorialStep.TutorialStep_99909_0010_COND_DisplayRatingsPrompt, "99909-0010_COND_DisplayRatingsPrompt" },
            { TutorialStep.TutorialStep_99909_0060_COND_TrashOrder, "99909-0060_COND_TrashOrder" },
            { TutorialStep.TutorialStep_99909_0070_COND_CloseHouseOrderMenu, "99909-0070_COND_CloseHouseOrderMenu" },
            { TutorialStep.TutorialStep_99910_0010_COND_DepotWarehouseUpgradeStart, "99910-0010_COND_DepotWarehouseUpgradeStart" },
            { TutorialStep.TutorialStep_99910_0020_COND_DismissDialogue, "99910-0020_COND_DismissDialogue" },
            { TutorialStep.TutorialStep_99910_0030_COND_DepotWarehouseUpgradeEnd, "99910-0030_COND_DepotWarehouseUpgradeEnd" },
            { TutorialStep.TutorialStep_99911_0010_COND_DisplayRatingsPrompt, "99911-0010_COND_DisplayRatingsPrompt" },
            { TutorialStep.TutorialStep_99912_0010_COND_UpgradeItemsStart, "99912-0010_COND_UpgradeItemsStart" },
            { TutorialStep.TutorialStep_99912_0020_COND_UpgradeItemsEnd, "99912-0020_COND_UpgradeItemsEnd" },
            { TutorialStep.TutorialStep_99913_0010_COND_ReceiveBuildRoadsMessage, "99913-0010_COND_ReceiveBuildRoadsMessage" },
            { TutorialStep.TutorialStep_99913_0020_COND_BuildingRoadsStart, "99913-0020_COND_BuildingRoadsStart" },
            { TutorialStep.TutorialStep_99913_0030_COND_TapMenuArrayButton, "99913-0030_COND_TapMenuArrayButton" },
            { TutorialStep.TutorialStep_99913_0040_COND_TapWorldEditorButton, "99913-0040_COND_TapWorldEditorButton" },
            { TutorialStep.TutorialStep_99913_0050_COND_BuildingRoadsAnimationOpen, "99913-0050_COND_BuildingRoadsAnimationOpen" },
            { TutorialStep.TutorialStep_99913_0060_COND_BuildingRoadsAnimationClose, "99913-0060_COND_BuildingRoadsAnimationClose" },
            { TutorialStep.TutorialStep_99913_0070_COND_TapRoadButton, "99913-0070_COND_TapRoadButton" },
            { TutorialStep.TutorialStep_99913_0080_COND_AcceptDrawnRoad, "99913-0080_COND_AcceptDrawnRoad" },
            { TutorialStep.TutorialStep_99913_0090_COND_CancelDrawnRoad, "99913-0090_COND_CancelDrawnRoad" },
            { TutorialStep.TutorialStep_99913_0100_COND_BuildingRoadsEnd, "99913-0100_COND_BuildingRoadsEnd" },
            { TutorialStep.TutorialStep_99914_0010_COND_UsingPennysParcelsStart, "99914-0010_COND_UsingPennysParcelsStart" },
            { TutorialStep.TutorialStep_99914_0020_COND_OpenPennysParcels, "99914-0020_COND_OpenPennysParcels" },
            { TutorialStep.TutorialStep_99914_0030_COND_TapButtonToTry, "99914-0030_COND_TapButtonToTry" },
            { TutorialStep.TutorialStep_99914_0040_COND_UsingPennysParcelsEnd, "99914-0040_COND_UsingPennysParcelsEnd" },
        };
        
        /// <summary>
        /// The name map above gives each step the string that LogTutorialStep sends to analytics.
        /// Each string is the enum name without the "TutorialStep_" prefix and with the first
        /// underscore turned into a hyphen. For example, TutorialStep_01_0130_CollectGoldCoin is
        /// sent as "01-0130_CollectGoldCoin". This set holds the COND steps of the 999xx groups.
        /// LogTutorialStep keeps them out of the completed-step counter, so logging one of them
        /// never raises m_iNumStepsCompleted, even the first time.
        /// </summary>
        private static HashSet<TutorialStep> s_set_eConditionalTutorialSteps = new HashSet<TutorialStep>()
        {
            TutorialStep.TutorialStep_99901_0010_COND_CollectFirstRentStart,
            TutorialStep.TutorialStep_99901_0020_COND_DismissDialogue,
            TutorialStep.TutorialStep_99901_0030_COND_CollectFirstRentEnd,
            TutorialStep.TutorialStep_99902_0040_COND_QueueSlotUpgradeStart,
            TutorialStep.TutorialStep_99902_0050_COND_DismissDialogue,
            TutorialStep.TutorialStep_99902_0060_COND_QueueSlotUpgradeEnd,
            TutorialStep.TutorialStep_99902_0070_COND_UnlockFreeQueueSlot,
            TutorialStep.TutorialStep_99902_0210_COND_ChooseDecorationStart,
            TutorialStep.TutorialStep_99902_0220_COND_DismissDialogue,
            TutorialStep.TutorialStep_99902_0230_COND_ChooseDecoration,
            TutorialStep.TutorialStep_99902_0240_COND_DismissDialogue,
            TutorialStep.TutorialStep_99902_0250_COND_ChooseDecorationEnd,
            TutorialStep.TutorialStep_99904_0190_COND_OpenCongratsMessage,
            TutorialStep.TutorialStep_99904_0200_COND_ClaimCongratsMessageReward,
            TutorialStep.TutorialStep_99904_0210_COND_KeepLevelingStart,
            TutorialStep.TutorialStep_99904_0220_COND_KeepLevelingEnd,
            TutorialStep.TutorialStep_99905_0010_COND_ClearingClearableStart,
            TutorialStep.TutorialStep_99905_0020_COND_DragToolToClearable,
            TutorialStep.TutorialStep_99905_0030_COND_ClearableNotEnoughResources,
            TutorialStep.TutorialStep_99905_0040_COND_DismissDialogue,
            TutorialStep.TutorialStep_99905_0050_COND_PurchaseFreeClearingTool,
            TutorialStep.TutorialStep_99905_0060_COND_DismissDialogue,
            TutorialStep.TutorialStep_99905_0070_COND_ClearingClearableEnd,
            TutorialStep.TutorialStep_99905_0380_COND_TapConnect,
            TutorialStep.TutorialStep_99905_0390_COND_CloseSocialMenu,
            TutorialStep.TutorialStep_99905_0475_COND_CloseVaultSecondHouse,
            TutorialStep.TutorialStep_99905_0480_COND_DragFromVaultNextHouse,
            TutorialStep.TutorialStep_99905_0490_COND_BuyNextHouse,
            TutorialStep.TutorialStep_99905_0500_COND_OpenNotEnoughResourcesSecondHouse,
            TutorialStep.TutorialStep_99905_0501_COND_BuyNextHouse,
            TutorialStep.TutorialStep_99905_0502_COND_ShowIAPStore,
            TutorialStep.TutorialStep_99905_0503_COND_TapBundle1,
            TutorialStep.TutorialStep_99905_0504_COND_TapBundle2,
            TutorialStep.TutorialStep_99905_0505_COND_TapBundle3,
            TutorialStep.TutorialStep_99905_0506_COND_TapBundle4,
            TutorialStep.TutorialStep_99905_0507_COND_TapBundle5,
            TutorialStep.TutorialStep_99905_0508_COND_TapBundle6,
            TutorialStep.TutorialStep_99905_0510_COND_CloseNotEnoughResourcesSecondHouse,
            TutorialStep.TutorialStep_99905_0511_COND_BuySecondHouse,
            TutorialStep.TutorialStep_99905_0520_COND_CancelNextHouse,
            TutorialStep.TutorialStep_99905_0520_COND_CloseVault,
            TutorialStep.TutorialStep_99905_0530_COND_DismissDialogue,
            TutorialStep.TutorialStep_99906_0100_COND_DisplayNotificationsPrompt,
            TutorialStep.TutorialStep_99906_0140_COND_TownValueStart,
            TutorialStep.TutorialStep_99906_0150_COND_DismissDialogue,
            TutorialStep.TutorialStep_99906_0160_COND_TownValueEnd,
            TutorialStep.TutorialStep_99907_0180_COND_OpenPollyMessage,
            TutorialStep.TutorialStep_99907_0190_COND_ClaimedGift,
            TutorialStep.TutorialStep_99907_0200_COND_OpenDiceRollMessage,
            TutorialStep.TutorialStep_99908_0020_COND_InteractiveDecorationIntroStart,
            TutorialStep.TutorialStep_99908_0030_COND_DismissDialogue,
            TutorialStep.TutorialStep_99908_0040_COND_OpenVaultInteractiveDecoration,
            TutorialStep.TutorialStep_99908_0050_COND_CloseVaultInteractiveDecoration,
            TutorialStep.TutorialStep_99908_0060_COND_DragDeedFromVaultInteractiveDecoration,
            TutorialStep.TutorialStep_99908_0070_COND_OpenNotEnoughResourcesInteractiveDecoration,
            TutorialStep.TutorialStep_99908_0080_COND_BuyInteractiveDecoration,
            TutorialStep.TutorialStep_99908_0090_COND_ShowIAPStore,
            TutorialStep.TutorialStep_99908_0091_COND_TapBundle1,
            TutorialStep.TutorialStep_99908_0092_COND_TapBundle2,
            TutorialStep.TutorialStep_99908_0093_COND_TapBundle3,
            TutorialStep.TutorialStep_99908_0094_COND_TapBundle4,
            TutorialStep.TutorialStep_99908_0095_COND_TapBundle5,
            TutorialStep.TutorialStep_99908_0096_COND_TapBundle6,
            TutorialStep.TutorialStep_99908_0100_COND_CloseNotEnoughResourcesInteractiveDecoration,
            TutorialStep.TutorialStep_99908_0110_COND_BuyInteractiveDecoration,
            TutorialStep.TutorialStep_99908_0120_COND_CancelInteractiveDecoration,
            TutorialStep.TutorialStep_99908_0120_COND_CloseVault,
            TutorialStep.TutorialStep_99908_0130_COND_DismissDialogue,
            TutorialStep.TutorialStep_99908_0140_COND_BuildInteractiveDecorationEnd,
            TutorialStep.TutorialStep_99908_0150_COND_ReceiveJoggerMessage,
            TutorialStep.TutorialStep_99908_0160_COND_JoggerIntroStart,
            TutorialStep.TutorialStep_99908_0170_COND_DismissDialogue,
            TutorialStep.TutorialStep_99908_0180_COND_OpenVaultJogger,
            TutorialStep.TutorialStep_99908_0190_COND_CloseVaultJogger,
            TutorialStep.TutorialStep_99908_0200_COND_DragFromVaultJogger,
            TutorialStep.TutorialStep_99908_0210_COND_OpenNotEnoughResourcesJogger,
            TutorialStep.TutorialStep_99908_0220_COND_BuyJogger,
            TutorialStep.TutorialStep_99908_0230_COND_ShowIAPStore,
            TutorialStep.TutorialStep_99908_0240_COND_TapBundle1,
            TutorialStep.TutorialStep_99908_0250_COND_TapBundle2,
            TutorialStep.TutorialStep_99908_0260_COND_TapBundle3,
            TutorialStep.TutorialStep_99908_0270_COND_TapBundle4,
            TutorialStep.TutorialStep_99908_0280_COND_TapBundle5,
            TutorialStep.TutorialStep_99908_0290_COND_TapBundle6,
            TutorialStep.TutorialStep_99908_0300_COND_CloseNotEnoughResourcesJogger,
            TutorialStep.TutorialStep_99908_0310_COND_BuyJogger,
            TutorialStep.TutorialStep_99908_0320_COND_CancelJogger,
            TutorialStep.TutorialStep_99908_0320_COND_CloseVault,
            TutorialStep.TutorialStep_99908_0330_COND_DismissDialogue,
            TutorialStep.TutorialStep_99908_0340_COND_JoggerIntroEnd,
            TutorialStep.TutorialStep_99909_0010_COND_DisplayRatingsPrompt,
            TutorialStep.TutorialStep_99909_0060_COND_TrashOrder,
            TutorialStep.TutorialStep_99909_0070_COND_CloseHouseOrderMenu,
            TutorialStep.TutorialStep_99910_0010_COND_DepotWarehouseUpgradeStart,
            TutorialStep.TutorialStep_99910_0020_COND_DismissDialogue,
            TutorialStep.TutorialStep_99910_0030_COND_DepotWarehouseUpgradeEnd,
            TutorialStep.TutorialStep_99911_0010_COND_DisplayRatingsPrompt,
            TutorialStep.TutorialStep_99912_0010_COND_UpgradeItemsStart,
            TutorialStep.TutorialStep_99912_0020_COND_UpgradeItemsEnd,
            TutorialStep.TutorialStep_99913_0010_COND_ReceiveBuildRoadsMessage,
            TutorialStep.TutorialStep_99913_0020_COND_BuildingRoadsStart,
            TutorialStep.TutorialStep_99913_0030_COND_TapMenuArrayButton,
            TutorialStep.TutorialStep_99913_0040_COND_TapWorldEditorButton,
            TutorialStep.TutorialStep_99913_0050_COND_BuildingRoadsAnimationOpen,
            TutorialStep.TutorialStep_99913_0060_COND_BuildingRoadsAnimationClose,
            TutorialStep.TutorialStep_99913_0070_COND_TapRoadButton,
            TutorialStep.TutorialStep_99913_0080_COND_AcceptDrawnRoad,
            TutorialStep.TutorialStep_99913_0090_COND_CancelDrawnRoad,
            TutorialStep.TutorialStep_99913_0100_COND_BuildingRoadsEnd,
            TutorialStep.TutorialStep_99914_0010_COND_UsingPennysParcelsStart,
            TutorialStep.TutorialStep_99914_0020_COND_OpenPennysParcels,
            TutorialStep.TutorialStep_99914_0030_COND_TapButtonToTry,
            TutorialStep.TutorialStep_99914_0040_COND_UsingPennysParcelsEnd,
        };
        
        /// <summary>
        /// Assigned by every constructor run and read through Get, so the most recently constructed
        /// manager is the one everyone sees.
        /// </summary>
        private static TutorialManager s_instance;

        /// <summary>
        /// Holds, for each step, how many times LogTutorialStep has logged it. A missing key means
        /// the step has never been logged, and that is the only case that can advance the
        /// completed-step counter. The value is also sent as the event's Repeat_Count. This map
        /// survives Shutdown and is persisted through the restore code.
        /// </summary>
        private Dictionary<TutorialStep, int> m_dct_eTutorialStep_to_iNumPreviousLogs = new Dictionary<TutorialStep, int>();
        
        /// <summary>
        /// Maps a spec's UniqueWorldObjectID to the step that is logged when any object with that
        /// ID is selected. It is filled by SetAnalyticEventForObjectSelection and emptied by
        /// Shutdown.
        /// </summary>
        private Dictionary<string, TutorialStep> m_dct_strUniqueWorldObjectIDSelected_to_eTutorialStep = new Dictionary<string, TutorialStep>();
        /// <summary>
        /// Maps an object ID to the step that is logged when that object is dragged out of the
        /// vault. It is checked by Notify_ObjectDraggedOutOfVault.
        /// </summary>
        private Dictionary<string, TutorialStep> m_dct_strUniqueWorldObjectIDDraggedOutOfVault_to_eTutorialStep = new Dictionary<string, TutorialStep>();
        /// <summary>
        /// Maps a button context to the step that is logged when Notify_ButtonPressed reports that
        /// context.
        /// </summary>
        private Dictionary<string, TutorialStep> m_dct_strButtonContext_to_eAnalyticEventToSend = new Dictionary<string, TutorialStep>();
        /// <summary>
        /// Maps a button context to an action name that ActionTracker records on the same press. It
        /// is independent of the step map, so a context can have one, both or neither.
        /// </summary>
        private Dictionary<string, string> m_dct_strButtonContext_to_eActionToTrack = new Dictionary<string, string>();
        /// <summary>
        /// These three maps share one key convention. The key is the context string of the
        /// not-enough-resources menu, and every "ClearableTool:…" context is reduced to
        /// "ClearableTool" before lookup. There is one map each for opening the menu, closing it
        /// without buying, and closing it through a purchase.
        /// </summary>
        private Dictionary<string, TutorialStep> m_dct_strContextForOpeningNotEnoughResourcesMenu_to_eTutorialStep = new Dictionary<string, TutorialStep>();
        private Dictionary<string, TutorialStep> m_dct_strContextForClosingNotEnoughResourcesMenu_to_eTutorialStep = new Dictionary<string, TutorialStep>();
        private Dictionary<string, TutorialStep> m_dct_strContextForPurchasingInNotEnoughResourcesMenu_to_eTutorialStep = new Dictionary<string, TutorialStep>();
        
        /// <summary>
        /// This is the only place the finished/not-finished state is held. IsTutorialFinished and
        /// ShouldOverrideTimeOfDay read it, and the skip path, StopTutorial and the restore code
        /// write it.
        /// </summary>
        private TutorialManager.TutorialState m_eTutorialState;

        /// <summary>
        /// Owned by this manager. Update advances it, world edits hide and show it, and Shutdown
        /// and StopTutorial destroy it. SpawnStarterAward expects it to be set.
        /// </summary>
        private Person_Game m_pStarterPerson;
        /// <summary>
        /// Only stored and returned. Shutdown releases the reference without destroying the object.
        /// </summary>
        private Person_Game m_pNPCPerson;
        private RALREVAN.WB.BuildingObject m_pLastUpgradedBuilding;
        /// <summary>
        /// Holds the clearable that currently carries the tutorial indicator. Update advances it,
        /// and SetSelectedClearable moves the indicator when it changes.
        /// </summary>
        private BuildingObject_Game m_pSelectedClearable;

        /// <summary>
        /// Remembers which vault inventory and filter the tutorial wants shown. -1 is the filter
        /// value held until SetVaultInventoryAndFilterTypes is called, and neither value is reset
        /// by Shutdown.
        /// </summary>
        private CardInventoryType m_eCardInventoryType = CardInventoryType.NONE;
        private int m_iCardFilterType = -1;
        
        /// <summary>
        /// Set to true by both road notifications, so it cannot tell confirm from cancel. Nothing
        /// in this class sets it back to false; that is done from outside through
        /// RoadPlacementConfirmedOrCanceled.
        /// </summary>
        private bool m_bConfirmOrCanceledRoadPlacement;

        /// <summary>
        /// At most one of each kind can be held, and HandleTutorialFocus prefers the world object
        /// when both are set. The delayed coroutines assign these fields, and ClearTutorialFocus
        /// empties them.
        /// </summary>
        private RALREVAN.WB.WorldObject m_pCurrentTutorialFocus_WorldObject;
        private RALREVAN.WB.Person m_pCurrentTutorialFocus_Person;

        /// <summary>
        /// Counts distinct non-conditional steps logged, plus any IncrementTutorialStepCount calls.
        /// It is sent as Tutorials_Completed and saved under NumModulesCompleted.
        /// </summary>
        private int m_iNumStepsCompleted;

        /// <summary>
        /// These four fields hold full TutorialStep enum names as strings and are converted only
        /// when the event fires. A null value means nothing is registered and the notification logs
        /// nothing.
        /// </summary>
        private string m_strAnalyticEventForClosingVaultWithoutDrag;
        private string m_strAnalyticEventForAttemptToClearClearable;
        private string m_strAnalyticEventForConfirmingRoadPlacement;
        private string m_strAnalyticEventForCancelingRoadPlacement;
        
        /// <summary>
        /// Stored and returned as-is for callers that need to force a "new" marker on one card
        /// spec. This class does nothing else with it.
        /// </summary>
        private string m_strCardSpecIDForForcedNewIndicator;
        
        /// <summary>
        /// Shared by SetTutorialCondition, which watches for keys that start with it, and by
        /// IsProductionStructureResourcesFreeToHurry, which builds the same keys. Changing it in
        /// one place changes both.
        /// </summary>
        private static readonly string sc_strResourcesFreeToHurryPrefix = "IsProductionStructureResourcesFreeToHurry_";
        
        

        /// <summary>
        /// Returns whichever instance was constructed last. It stays null before any construction,
        /// and the finalizer can null it again.
        /// </summary>
        public static TutorialManager Get
        {
            get { return s_instance; }
        }

		/// <summary>
		/// Registers this object as the shared instance and replaces any earlier one without
		/// notice.
		/// </summary>
		public TutorialManager()
		{
			s_instance = this;
		}

		/// <summary>
		/// The finalizer clears the shared reference only if it still points at this instance, so a
		/// newer instance that has replaced it is kept.
		/// </summary>
		~TutorialManager()
		{
			if (s_instance == this)
			{
				s_instance = null;
			}
		}

        /// <summary>
        /// Lets outside code read whether a road placement was confirmed or canceled and reset the
        /// flag before the next placement.
        /// </summary>
        public bool RoadPlacementConfirmedOrCanceled
        {
            get { return m_bConfirmOrCanceledRoadPlacement; }
            set { m_bConfirmOrCanceledRoadPlacement = value; }
        }

        /// <summary>
        /// Only Shutdown increments this counter. ResumeTutorial compares a copy taken before it
        /// waits with the value after, and any difference means a world shutdown happened during
        /// the wait.
        /// </summary>
        private int m_iNumWorldShutdowns = 0;

        #region Public API
        
        /// <summary>
        /// Tears down per-world tutorial state. The completion state, the completed-step counter
        /// and the per-step log counts are not touched, so progress carries into the next world.
        /// The vault filter and the forced-new card ID also stay as they are.
        /// </summary>
        public void Shutdown()
        {
            // A master script still waiting is ended by the world's shutdown (DirectorScriptRunner
            // destroys its scripts); the new count tells ResumeTutorial not to finish the tutorial.
            m_iNumWorldShutdowns++;

            // The starter person is destroyed because this manager owns it. The NPC person on the
            // next line is only released.
            RALREVANEngine.SafeDestroy(ref m_pStarterPerson);
            m_pNPCPerson = null;

            m_pStarterPerson = null;
            m_pLastUpgradedBuilding = null;
            m_pSelectedClearable = null;
            // Clearing the focus also stops any pending delayed focus coroutine, so a focus from
            // the closing world cannot be assigned after shutdown.
            ClearTutorialFocus();
            
            // Empties the base class's condition store, so conditions set during the closing world
            // do not affect queries in the next one.
            m_dct_strTutorialConditionContext_to_bValue.Clear();
            
            // Every registered step mapping and action mapping is cleared as well. The next
            // world's scripts must register again before any notification logs a step.
            m_dct_strUniqueWorldObjectIDSelected_to_eTutorialStep.Clear();
            m_dct_strUniqueWorldObjectIDDraggedOutOfVault_to_eTutorialStep.Clear();
            m_dct_strButtonContext_to_eAnalyticEventToSend.Clear();
            m_dct_strButtonContext_to_eActionToTrack.Clear();
            m_strAnalyticEventForClosingVaultWithoutDrag = null;
            m_strAnalyticEventForAttemptToClearClearable = null;
            m_strAnalyticEventForConfirmingRoadPlacement = null;
            m_strAnalyticEventForCancelingRoadPlacement = null;
            m_dct_strContextForOpeningNotEnoughResourcesMenu_to_eTutorialStep.Clear();
            m_dct_strContextForClosingNotEnoughResourcesMenu_to_eTutorialStep.Clear();
            m_dct_strContextForPurchasingInNotEnoughResourcesMenu_to_eTutorialStep.Clear();
        }
        
        //--------------------------------------------------------------------------------------------------
        public void WriteToRestoreCode(Google.Protobuf.IMessage pMessage, int iMode)
        {
            // In Lean mode the method returns before the message is touched, so no tutorial data
            // is written for that mode.
            if(iMode == (int)RestoreCodeMode.Lean) // Backup
            {   
                return; 
            }
            
            // The "as" cast gives null for any other message type, and the final assignment would
            // then throw NullReferenceException. Callers must pass a GameContextData.
            GameContextData pContextData = (pMessage as GameContextData);
            
            TutorialManager_GameData pData = new TutorialManager_GameData();
            // The state is stored as its integer value, 0 or 1, matching the TutorialState enum.
            pData.TutorialState = (int) m_eTutorialState;
            pData.NumModulesCompleted = m_iNumStepsCompleted;

            // Each pair is written into two parallel repeated fields at the same index, with the
            // key stored as the enum name. For example, a count of 2 for
            // TutorialStep_01_0130_CollectGoldCoin becomes that name in the keys list and 2 at the
            // same position in the values list. Storing names instead of numeric values lets the
            // read side drop steps that no longer exist.
            foreach(KeyValuePair<TutorialStep, int> pair in m_dct_eTutorialStep_to_iNumPreviousLogs)
            {
                pData.KeysModuleToNumPreviousLogs.Add(pair.Key.ToString());
                pData.ValuesModuleToNumPreviousLogs.Add(pair.Value);
            }
            
            // Only the serialized bytes of the tutorial message are attached to the context
            // message, in its TutorialManagerData field.
            pContextData.TutorialManagerData = pData.ToByteString();
        }
        
        //--------------------------------------------------------------------------------------------------
        public void ReadFromRestoreCode(Google.Protobuf.IMessage pMessage, int iMode)
        {
            // Mirrors the write side. Lean mode skips reading entirely and keeps the in-memory
            // tutorial state.
            if(iMode == (int)RestoreCodeMode.Lean) // Backup
            {   
                return; 
            }
            
            // Restores only in the home world. Elsewhere the current state, counter and log counts
            // remain as they are.
            if (!GameLogic.Get.IsInHomeWorld())
            {
                return;
            }
            
            GameContextData pContextData = (pMessage as GameContextData);
            
            TutorialManager_GameData pData = new TutorialManager_GameData();
            // Merging into a fresh message parses the bytes. Empty bytes leave protobuf defaults:
            // state 0 (NotFinished), counter 0 and no logs.
            pData.MergeFrom(pContextData.TutorialManagerData);
            
            m_eTutorialState = (TutorialManager.TutorialState) pData.TutorialState;
            m_iNumStepsCompleted = pData.NumModulesCompleted;

            // Cleared before refilling, so counts logged before the restore do not mix with the
            // restored ones.
            m_dct_eTutorialStep_to_iNumPreviousLogs.Clear();
            // The loop runs over the keys list and reads the values list at the same index, which
            // relies on the writer always adding the pair together.
            for(int iIndex = 0; iIndex < pData.KeysModuleToNumPreviousLogs.Count; iIndex++)
            {
                string strKey = pData.KeysModuleToNumPreviousLogs[iIndex];
                int iValue = pData.ValuesModuleToNumPreviousLogs[iIndex];
                
                // A name that is not a member of TutorialStep is skipped together with its count
                // instead of making Enum.Parse throw.
                if(System.Enum.IsDefined(typeof(TutorialStep), strKey))
                {
                    TutorialStep eKey = (TutorialStep) System.Enum.Parse(typeof(TutorialStep), strKey);
                    // Dictionary.Add throws on a duplicate key. WriteToRestoreCode writes from a
                    // dictionary, so a single save never repeats a name.
                    m_dct_eTutorialStep_to_iNumPreviousLogs.Add(eKey, iValue);
                }
                
            }
        }
        
        /// <summary>
        /// The base update runs first, then the two objects this manager owns but that are not
        /// ticked elsewhere in this class are advanced by the same delta.
        /// </summary>
        public override void Update(float fDeltaTime)
        {
            base.Update(fDeltaTime);
            
            if(m_pStarterPerson != null)
            {
                m_pStarterPerson.Update(fDeltaTime);
            }
            
            if(m_pSelectedClearable != null)
            {
                m_pSelectedClearable.Update(fDeltaTime);
            }
        }
        
        /// <summary>
        /// Replaces the reference without destroying any previous starter person. Shutdown and
        /// StopTutorial are what destroy it.
        /// </summary>
        public void SetStarterPerson(Person_Game pStarterPerson)
        {
            m_pStarterPerson = pStarterPerson;
        }
        
        public void SetNPCPerson(Person_Game pNPCPerson)
        {
            m_pNPCPerson = pNPCPerson;
        }

        /// <summary>
        /// Records the building so GetLastUpgradedBuilding can return it later. Shutdown clears it.
        /// </summary>
        public override void SetLastUpgradedBuilding(RALREVAN.WB.BuildingObject pBuilding)
        {
            m_pLastUpgradedBuilding = pBuilding;
        }
        
        /// <summary>
        /// Does nothing, not even clearing, unless the "ShouldShowClearableIndicator" condition is
        /// true. When it is true, the previous clearable loses its indicator before the new one
        /// gets one, so at most one clearable is marked. Passing null removes the indicator and
        /// leaves no selection.
        /// </summary>
        public void SetSelectedClearable(BuildingObject_Game pClearable)
        {
            if(ShouldShowClearableIndicator())
            {
                if(m_pSelectedClearable != null)
                {
                    m_pSelectedClearable.RemoveIndicator();
                }
                
                m_pSelectedClearable = pClearable;
                
                if( m_pSelectedClearable != null )
                {
                    // The indicator is labelled with the clearable's own instance string.
                    m_pSelectedClearable.AddIndicator(false, m_pSelectedClearable.GetObjectInstanceString());
                }
            }
        }

        public Person_Game GetStarterPerson()
        {
            return m_pStarterPerson;
        }
        
        public Person_Game GetNPCPerson()
        {
            return m_pNPCPerson;
        }
        
        public RALREVAN.WB.BuildingObject GetLastUpgradedBuilding()
        {
            return m_pLastUpgradedBuilding;
        }
        
        public BuildingObject_Game GetSelectedClearable()
        {
            return m_pSelectedClearable;
        }

        /// <summary>
        /// The base class stores the condition before anything else happens, so the production
        /// structures re-check their free indicator against the new value. The ID after the prefix
        /// picks which structures to refresh. For example, the key prefix + "Nursery" refreshes
        /// every structure GetProductionStructures("Nursery") returns.
        /// </summary>
        public override void SetTutorialCondition(string strConditionContext, bool bValue)
        {
            base.SetTutorialCondition(strConditionContext, bValue);
            
            if(strConditionContext.StartsWith(sc_strResourcesFreeToHurryPrefix))
            {
                foreach(ProductionStructure pProductionStructure in ProductionStructureManager.Get.GetProductionStructures(strConditionContext.Substring(sc_strResourcesFreeToHurryPrefix.Length)))
                {
                    pProductionStructure.CheckForFreeIndicator();
                }
            }
        }
        
        /// <summary>
        /// Sets the focus only after the delay coroutine finishes. A second call does not cancel an
        /// earlier pending one, because only ClearTutorialFocus stops the "TutorialFocus"
        /// coroutines.
        /// </summary>
        public void SetCurrentTutorialFocus(RALREVAN.WB.WorldObject pWorldObject)
        {
            RALREVANEngine.Get.StartCoroutine(TrackCoroutine(SetCurrentTutorialFocusImpl(pWorldObject), "TutorialFocus"));
        }
        
        /// <summary>
        /// Works like the world-object overload but fills the person slot. A world object already
        /// in focus still takes priority in HandleTutorialFocus and
        /// GetTutorialFocusGridLocationAndRadius.
        /// </summary>
        public void SetCurrentTutorialFocus(RALREVAN.WB.Person pPerson)
        {
            RALREVANEngine.Get.StartCoroutine( TrackCoroutine( SetCurrentTutorialFocusImpl(pPerson), "TutorialFocus" ) );
        }
        
        /// <summary>
        /// Stops the pending coroutines before nulling the fields, so a delayed assignment cannot
        /// restore a focus that was just cleared.
        /// </summary>
        public void ClearTutorialFocus()
        {
            StopAllTrackedCoroutinesForContext("TutorialFocus");
            m_pCurrentTutorialFocus_WorldObject = null;
            m_pCurrentTutorialFocus_Person = null;
        }
        
        /// <summary>
        /// Returns true only when a focus target exists and the "SuppressTutorialFocusButton"
        /// condition is not true, so scripts can hide the refocus button while keeping the target.
        /// </summary>
        public bool ShouldShowTutorialFocus()
        {
            return (m_pCurrentTutorialFocus_Person != null || m_pCurrentTutorialFocus_WorldObject != null) && !CheckIfTutorialConditionIsTrue("SuppressTutorialFocusButton", false);
        }
        
        /// <summary>
        /// Moves the camera to the focus target at the minimum world scale. When both kinds of
        /// target are set, the world object wins. With no target at all, the camera goes to grid
        /// position (0, 0).
        /// </summary>
        public void HandleTutorialFocus()
        {
            Vector2 v2Location;
            if(m_pCurrentTutorialFocus_WorldObject != null)
            {
                Vector2 v2Offset;
                // For a world object, the target is its grid location shifted by the offset of its
                // "Down Arrow On Ground" marker, so the view centres on the arrow instead of the
                // object's origin.
                RALREVAN.WB.GameUtility.GetGridOffsetForMarker(m_pCurrentTutorialFocus_WorldObject, "Down Arrow On Ground", out v2Offset);
                v2Location = m_pCurrentTutorialFocus_WorldObject.GridLocation.ToV2() + v2Offset;
            }
            else if(m_pCurrentTutorialFocus_Person != null)
            {
                v2Location = m_pCurrentTutorialFocus_Person.GridLocation;
            }
            else
            {
                v2Location = Vector2.zero;
            }
            
            // Uses the minimum world scale from the WorldView tuning and tags the move with the
            // "Tutorial_Refocus" context.
            float fScale = JSONData.Get.Tuning_WB.WorldView.MinWorldScale.Float;
            WorldView.Get.ScaleAndMoveToLocation(fScale, v2Location, "Tutorial_Refocus");
        }
        
        /// <summary>
        /// Outputs only a grid location; no radius is produced. Unlike HandleTutorialFocus, a world
        /// object's position here is its centre, not its ground-arrow marker. With no focus, (0, 0)
        /// is returned.
        /// </summary>
        public void GetTutorialFocusGridLocationAndRadius(out Vector2 vGridLocation)
        {
            if(m_pCurrentTutorialFocus_WorldObject != null)
            {
                vGridLocation = RALREVAN.WB.GameUtility.GetWorldObjectCenterGridPosition(m_pCurrentTutorialFocus_WorldObject);
            }
            else if(m_pCurrentTutorialFocus_Person != null)
            {
                vGridLocation = m_pCurrentTutorialFocus_Person.GridLocation;
            }
            else
            {
                vGridLocation = new Vector2(0, 0);
            }
        }
        
        /// <summary>
        /// Only the home-world branch can mark the tutorial complete. When the test below fails,
        /// including in the home world after the tutorial has finished, the NPC-world branch is
        /// checked next.
        /// </summary>
        public IEnumerator ResumeTutorial()
        {

            // The empty string is used as the tracking context for both director scripts started
            // here.
            string strContext = string.Empty;
            if(GameLogic.Get.IsInHomeWorld() && !IsTutorialFinished())
            {
                // The skip path marks the tutorial finished and saves, but never runs the master
                // script. It also never raises Notify_TutorialFinished.
                if(DebugOptions.Get.SkipTutorial)
                {
                    ActionTracker.Get.TrackAction("DS_Mailbox_AllowLandmarkBubble");
                    ActionTracker.Get.TrackAction("DS_Bank_AllowLandmarkBubble");
                    CardInventory.Get.Notify_LevelUp(1, true);
                    FlyInManager.Get.EnableLandmarkList();
                    HUD.Get.ShowVaultButton();

                    // Setting Finished here is what makes later calls skip the home-world branch.
                    m_eTutorialState = TutorialState.Finished;

                    GameSaver.Get.RequestSave(17);
                    yield break;
                }

                // The starter award is applied only while "DS_Intro" has never been tracked.
                // Tracking it right after makes this block run once per save.
                if(DebugOptions.Get.SkipTownIntro && ActionTracker.Get.GetNumberOfTimesActionHasOccurred("DS_Intro") == 0)
                {
                    CardInventory.Get.Notify_LevelUp(1, true);
                    ActionTracker.Get.TrackAction("DS_Intro");
                    ResourceManager.Get.ApplyTransaction( EconomyManager.Get.GetResourceCollection("MrMonopolyStarterAward"));
                }

                int iNumWorldShutdowns = m_iNumWorldShutdowns;
                // Waits until the master director script for "TutorialMaster" ends, through a
                // tracked coroutine, before deciding whether the tutorial completed.
                yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(DirectorScriptRunner.Get.RunDirectorScriptForContext("TutorialMaster"), strContext));

                // The world was shut down while the script waited: the tutorial is not finished,
                // and resumes with the next world's startup.
                if(iNumWorldShutdowns != m_iNumWorldShutdowns)
                {
                    yield break;
                }
                
                // This is the normal end of the script. The state is not set to Finished on this
                // path; the vault button is shown and the finished event is raised.
                HUD.Get.ShowVaultButton();
                EventHandler.Get.Notify_TutorialFinished();
            }
            else if(GameLogic.Get.IsInNPCWorld())
            {
                if(!DebugOptions.Get.SkipTutorial)
                {
                    yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(DirectorScriptRunner.Get.RunDirectorScript("Tutorial_PollyTownVisit", "PollyTownVisit", null), strContext));
                }
            }
        }

        /// <summary>
        /// Ends the tutorial immediately from any point and leaves the game in its normal unlocked
        /// state.
        /// </summary>
        public void StopTutorial()
        {
            ClearTutorialFocus();

            // Terminates the master script so that it stops driving the tutorial after the state
            // becomes Finished.
            DirectorScriptRunner.Get.TerminateScript("Tutorial_Master/Tutorial_Master");
            m_eTutorialState = TutorialState.Finished;

            // Clears every condition that the tutorial uses to lock landmarks, hide new-card
            // markers or force orders, so none of these restrictions outlives the tutorial.
            SetTutorialCondition("IsBankLocked", false);
            SetTutorialCondition("IsMailboxLocked", false);
            SetTutorialCondition("IsTheaterLocked", false);
            SetTutorialCondition("ShouldSuppressNewCardIndicators", false);
            HUDEventManager.Get.EnableFeature();
            SetTutorialCondition("ShouldUseForcedOrders", false);
            // Tracks the same landmark-bubble actions and re-enables the same systems as the skip
            // path in ResumeTutorial, so both ways out leave the world in the same state.
            ActionTracker.Get.TrackAction("DS_Mailbox_AllowLandmarkBubble");
            ActionTracker.Get.TrackAction("DS_Bank_AllowLandmarkBubble");
            FlyInManager.Get.EnableLandmarkList();
            RALREVANAppNotificationManager.Get.EnableNotifications();
            
            GameSaver.Get.RequestSave(17);
            // The starter person is destroyed last, after the save request, and because
            // SafeDestroy takes a ref, the reference is passed in directly.
            RALREVANEngine.SafeDestroy(ref m_pStarterPerson);
        }
        
        /// <summary>
        /// A step is counted as completed only on its first log, and only if it is not conditional.
        /// For example, the first log of CollectGoldCoin with the counter at 5 makes the counter 6,
        /// stores a log count of 1 and sends Repeat_Count 0. A second log leaves the counter at 6,
        /// stores 2 and sends Repeat_Count 1.
        /// </summary>
        public void LogTutorialStep(TutorialStep eStep, bool bSkipped)
        {
            // The count read here is treated as 0 for a step that was never logged, which is what
            // makes the first-log test below work.
            int iNumPreviousLogs = m_dct_eTutorialStep_to_iNumPreviousLogs.TryGetValueOrReturnDefault(eStep);
            if (iNumPreviousLogs == 0 && !s_set_eConditionalTutorialSteps.Contains(eStep))
            {
                m_iNumStepsCompleted++;
                GameSaver.Get.RequestSave(17);                
            }

            // The count is always incremented, for conditional and repeated steps too, so
            // Repeat_Count keeps rising on every later log.
            m_dct_eTutorialStep_to_iNumPreviousLogs[eStep] = iNumPreviousLogs + 1;

            GameSaver.Get.RequestSave(17);
            
            // The dictionary indexer throws KeyNotFoundException for a step with no analytics
            // name. Every step passed in must have an entry in the name map.
            string strStepAnalyticName = s_dct_eTutorialStep_to_strAnalyticsName[eStep];
            
            // Tutorials_Completed carries the counter after any increment for this log, while
            // Repeat_Count carries the count from before this log.
            var kParams = new AnalyticsManager.Tutorial_Step
            {
                Step_Completed = strStepAnalyticName,
                Step_Skipped = bSkipped,
                Tutorials_Completed = m_iNumStepsCompleted,
                Repeat_Count = iNumPreviousLogs,
                AB_Test = InputFileManager.Get.ABGroupList,
            };
            AnalyticsManager.Get.LogEvent_TutorialStep( kParams );
        }
        
        /// <summary>
        /// Advances the completed-step counter without recording a step log or sending an event.
        /// </summary>
        public void IncrementTutorialStepCount()
        {
            ++m_iNumStepsCompleted;
            GameSaver.Get.RequestSave(17);
        }

        /// <summary>
        /// Sends only the completion event, built from AnalyticDataManager's current minute
        /// timestamp. It neither sets the state nor saves.
        /// </summary>
        public void LogTutorialCompleteEvent()
        {
            var kParams = new AnalyticsManager.Tutorial_Complete
            {
                TimeToComplete = AnalyticDataManager.Get.GetCurrentTimestamp_Minutes(),
                AB_Test = InputFileManager.Get.ABGroupList,
            };
            AnalyticsManager.Get.LogEvent_TutorialComplete( kParams );
        }
        
        /// <summary>
        /// Resumes a director script waiting for manual continue, but only while the tutorial is
        /// NotFinished. Once Finished, collecting the starter award does nothing here.
        /// </summary>
        public void Notify_StarterAward_Collected()
        {
            switch(m_eTutorialState)
            {
                case TutorialState.NotFinished:
                {
                    DirectorScriptRunner.Get.Notify_ManualContinue();
                }
                break;
            }
        }
        
        /// <summary>
        /// Needs the starter person to be set. The bubble carries the same "MrMonopolyStarterAward"
        /// resource collection that the town-intro skip applies directly.
        /// </summary>
        public void SpawnStarterAward()
        {
            m_pStarterPerson.AddBubble(BubbleFactory.Get.CreateBubble_StarterPerson_Award(m_pStarterPerson, EconomyManager.Get.GetResourceCollection("MrMonopolyStarterAward")));
        }
        
        /// <summary>
        /// Hides the starter person during world editing. Notify_WorldEditCompleted shows it again,
        /// and both do nothing if no starter person exists.
        /// </summary>
        public void Notify_WorldEditBegan()
        {
            if(m_pStarterPerson != null)
            {
                m_pStarterPerson.Hide();
            }
        }
        
        public void Notify_WorldEditCompleted()
        {
            if(m_pStarterPerson != null)
            {
                m_pStarterPerson.Show();
            }
        }

        /// <summary>
        /// The flag is set whether or not a step is registered. The registered step stays in place
        /// after logging, so each later confirmation logs it again until
        /// ClearAnalyticEventForConfirmingRoadPlacement is called.
        /// </summary>
        public void Notify_RoadPlacementConfirmed()
        {
            m_bConfirmOrCanceledRoadPlacement = true;
            
            if(m_strAnalyticEventForConfirmingRoadPlacement != null)
            {
                LogTutorialStep(m_strAnalyticEventForConfirmingRoadPlacement.ToEnum<TutorialStep>(), false);
            }
        }
        
        /// <summary>
        /// Sets the same flag as a confirmation. Only the logged step, when one is registered,
        /// tells cancel from confirm.
        /// </summary>
        public void Notify_RoadPlacementCanceled()
        {
            m_bConfirmOrCanceledRoadPlacement = true;
            
            if(m_strAnalyticEventForCancelingRoadPlacement != null)
            {
                LogTutorialStep(m_strAnalyticEventForCancelingRoadPlacement.ToEnum<TutorialStep>(), false);
            }
        }
        
        //
        // Methods to query whether to display things that differ from normal gameplay
        //
        public bool ShouldDelayLevelUpPresentation()
        {
            // Each query below asks the base class about one named condition. Most pass false as
            // the second argument, and the few that pass true (array menu, roll HUD, vault button,
            // resource and level bar displays, queue expansion) are the ones that control normal
            // HUD elements.
            return CheckIfTutorialConditionIsTrue("ShouldDelayLevelUpPresentation", false);
        }
        
        public bool ShouldShowUpgradeItemsStrategyPresentation()
        {
            return CheckIfTutorialConditionIsTrue("ShouldShowUpgradeItemsStrategyPresentation", false);
        }
        
        public override bool ShouldShowPresentationForRequestingOrderHelp()
        {
            return CheckIfTutorialConditionIsTrue("ShouldShowPresentationForRequestingOrderHelp", false);
        }
        
        public override bool ShouldShowPresentationForTrashingOrder()
        {
            return CheckIfTutorialConditionIsTrue("ShouldShowPresentationForTrashingOrder", false);
        }
        
        public override bool ShouldShowPresentationForReadingInboxMessage()
        {
            return CheckIfTutorialConditionIsTrue("ShouldShowPresentationForReadingInboxMessage", false);
        }
        
        public bool ShouldDisableUpgradeButtonIfResourcesInsufficient()
        {
            return CheckIfTutorialConditionIsTrue("ShouldDisableUpgradeButtonIfResourcesInsufficient", false);
        }
        
        public bool ShouldDisplayArrayMenu()
        {
            // Passes true as the second argument, unlike the presentation queries above.
            return CheckIfTutorialConditionIsTrue("ShouldDisplayArrayMenu", true);
        }
        
        public bool ShouldDisplayRollHUD()
        {
            return CheckIfTutorialConditionIsTrue("ShouldDisplayRollHUD", true);
        }

        public bool ShouldDisplayVaultButton()
        {
            return CheckIfTutorialConditionIsTrue("ShouldDisplayVaultButton", true);
        }
        
        public bool ShouldShowStorageUpgradePresentation(int iInventoryID)
        {
            // The key gets the inventory ID appended, e.g.
            // "ShouldShowStorageUpgradePresentation_1" for inventory 1. Scripts must set the exact
            // suffixed key.
            return CheckIfTutorialConditionIsTrue("ShouldShowStorageUpgradePresentation_" + iInventoryID, false);
        }
        public bool ShouldDisableCancelBuildingPlacement()
        {
            return CheckIfTutorialConditionIsTrue("ShouldDisableCancelBuildingPlacement", false);
        }
        
        public bool ShouldPulseHurryButton(string strWorldObjectID, int iInstanceID)
        {
            // The key combines the object ID and instance ID with underscores, e.g.
            // "ShouldPulseHurryButton_House_3" for instance 3 of "House". Other instances of the
            // same object are not affected.
            return CheckIfTutorialConditionIsTrue("ShouldPulseHurryButton_" + strWorldObjectID + "_" + iInstanceID, false);
        }
        
        public bool ShouldPulseStorageUpgradeButton(int iInventoryID)
        {
            return CheckIfTutorialConditionIsTrue("ShouldPulseStorageUpgradeButton_" + iInventoryID, false);
        }
        public bool ShouldPulseStorageGOButton(int iInventoryID)
        {
            return CheckIfTutorialConditionIsTrue("ShouldPulseStorageGOButton_" + iInventoryID, false);
        }
        
        public bool ShouldPulseInvestButton(string strLandmarkID)
        {
            // The key is suffixed with the landmark ID, so each landmark's invest button is
            // controlled on its own.
            return CheckIfTutorialConditionIsTrue("ShouldPulseInvestButton_" + strLandmarkID, false);
        }
        
        public bool ShouldShowInvestButtonPresentation(string strLandmarkID)
        {
            return CheckIfTutorialConditionIsTrue("ShouldShowInvestButtonPresentation_" + strLandmarkID, false);
        }
        
        public bool ShouldPulseCard(CardSpec m_pSpec)
        {
            // The key is suffixed with the spec's CardID, so the same condition applies to every
            // card of that spec.
            return CheckIfTutorialConditionIsTrue("ShouldPulseCard_" + m_pSpec.CardID, false);
        }
        
        public bool ShouldPulseDiceRollButton()
        {
            return CheckIfTutorialConditionIsTrue("ShouldPulseDiceRollButton", false);
        }
        
        public bool ShouldPulseProductionHurryButton(string strWorldObjectID, int iInstanceID)
        {
            // Uses the same object_instance suffix pattern as the building hurry key, but under
            // its own prefix, so production and construction hurry pulses are set apart.
            return CheckIfTutorialConditionIsTrue("ShouldPulseProductionHurryButton_" + strWorldObjectID + "_" + iInstanceID, false);
        }

        public bool ShouldShowProductionRushPresentation(string strWorldObjectID, int iInstanceID)
        {
            return CheckIfTutorialConditionIsTrue("ShouldShowProductionRushPresentation_" + strWorldObjectID + "_" + iInstanceID, false);
        }
        
        public bool ShouldPulseNPCSocialProfile()
        {
            return CheckIfTutorialConditionIsTrue("ShouldPulseNPCSocialProfile", false);
        }
        
        public bool ShouldPulseFacebookConnect()
        {
            return CheckIfTutorialConditionIsTrue("ShouldPulseFacebookConnect", false);
        }
        
        public bool ShouldPulseHomeAndShowArrow()
        {
            return CheckIfTutorialConditionIsTrue("ShouldPulseHomeAndShowArrow", false);
        }
        
        public bool ShouldUseNPCForcedItems()
        {
            return CheckIfTutorialConditionIsTrue("ShouldUseNPCForcedItems", false);
        }
        
        /// <summary>
        /// Builds the NPC auction listings from the tutorial tuning, in tuning order. An empty
        /// tuning list gives an empty list.
        /// </summary>
        public List<RALREVAN.WB.PlayerMarketSaleInfo> GetNPCForcedItems()
        {
            var lstTuningNPCForcedItems = JSONData.Get.Tuning_Game.Tutorial.ForcedNPCItems;
            var lstForcedItemInfo = new List<RALREVAN.WB.PlayerMarketSaleInfo>(lstTuningNPCForcedItems.Count);
            // Every listing shows the NPC world's localized name as its seller.
            string strNPCName = JSONData.Get.NPCWorld_WB.TextKey_WorldName.LocalizeKey();
            
            for(int iIndex = 0; iIndex < lstTuningNPCForcedItems.Count; iIndex++)
            {
                var ItemInfo = lstTuningNPCForcedItems[iIndex];
                
                // Each tuning ResourceID must resolve to a resource spec, because its MarketID is
                // read without a null check.
                ResourceSpec pResourceSpec = ResourceSpecManager.Get.GetResourceSpec(ItemInfo.ResourceID);
                
                RALREVAN.WB.PlayerMarketSaleInfo pSaleInfo = new RALREVAN.WB.PlayerMarketSaleInfo();
                {
                    // Listings are neither advertised nor bought, and have no seller ID. Quantity,
                    // price and seller XP come straight from the tuning entry.
                    pSaleInfo.Advertised = false;
                    pSaleInfo.BoughtByNPC = false;
                    pSaleInfo.Quantity = ItemInfo.Quantity;
                    pSaleInfo.SellerId = null;
                    pSaleInfo.SellerName = strNPCName;
                    pSaleInfo.SellerXp = ItemInfo.Experience;
                    pSaleInfo.Price = ItemInfo.Price;
                    pSaleInfo.MarketID = (uint)pResourceSpec.MarketID;
                }
                
                lstForcedItemInfo.Add(pSaleInfo);
            }

            return lstForcedItemInfo;
        }
        
        /// <summary>
        /// Returns the stored pair as given to SetVaultInventoryAndFilterTypes. Before any set, it
        /// returns NONE and -1.
        /// </summary>
        public void GetVaultInventoryAndFilterTypes(out CardInventoryType eCardInventoryType, out int iCardFilterType)
        {
            eCardInventoryType = m_eCardInventoryType;
            iCardFilterType = m_iCardFilterType;
        }
        
        public void SetVaultInventoryAndFilterTypes(CardInventoryType eCardInventoryType, int iCardFilterType)
        {
            m_eCardInventoryType = eCardInventoryType;
            m_iCardFilterType = iCardFilterType;
        }
        
        /// <summary>
        /// Overwrites any earlier ID. Null is stored as given.
        /// </summary>
        public void SetCardSpecIDForForcedNewIndicator(string strCardSpecID)
        {
            m_strCardSpecIDForForcedNewIndicator=strCardSpecID;
        }

        public string GetCardSpecIDForForcedNewIndicator()
        {
            return m_strCardSpecIDForForcedNewIndicator;
        }

        
        public bool ShouldShowBuildingHurryPresentation(string strWorldObjectID, int iInstanceID)
        {
            // Uses the same object_instance suffix pattern, e.g.
            // "ShouldShowBuildingHurryPresentation_House_3".
            return CheckIfTutorialConditionIsTrue("ShouldShowBuildingHurryPresentation_" + strWorldObjectID + "_" + iInstanceID, false);
        }

        public bool ShouldShowProductionTutorial()
        {
            return CheckIfTutorialConditionIsTrue("ShouldShowProductionTutorial", false);
        }
        
        public bool ShouldShowProductionHurryPresentation()
        {
            return CheckIfTutorialConditionIsTrue("ShouldShowProductionHurryPresentation", false);
        }

        public bool ShouldStopHouseHotelProgressionDisplayClosing()
        {
            return CheckIfTutorialConditionIsTrue("ShouldStopHouseHotelProgressionDisplayClosing", false);
        }
        
        public bool ShouldShowBuildingUpgradeScriptedPresentation(string strWorldObjectID, int iInstanceID)
        {
            return CheckIfTutorialConditionIsTrue("ShouldShowBuildingUpgradeScriptedPresentation_" + strWorldObjectID + "_" + iInstanceID, false);
        }
        
        public bool ShouldPulseArrayAndShowArrow()
        {
            return CheckIfTutorialConditionIsTrue("ShouldPulseArrayAndShowArrow", false);
        }
        
        public bool ShouldPulseSocialAndShowArrow()
        {
            return CheckIfTutorialConditionIsTrue("ShouldPulseSocialAndShowArrow", false);
        }
        
        public bool ShouldShowArrowOnFacebookConnect()
        {
            return CheckIfTutorialConditionIsTrue("ShouldShowArrowOnFacebookConnect", false);
        }
        
        public bool ShouldShowNotEnoughResourcesDialog(string strContext)
        {
            // The context string is appended unchanged here. Only the analytics lookups below
            // reduce "ClearableTool:" contexts.
            return CheckIfTutorialConditionIsTrue("ShouldShowNotEnoughResourcesDialog_" + strContext, false);
        }
        
        public bool ShouldShowClearableMenuScriptedPresentation()
        {
            return CheckIfTutorialConditionIsTrue("ShouldShowClearableMenuScriptedPresentation", false);
        }
        
        public bool IsMissingResourcesFree(string strContext)
        {
            // Scripts can make the missing resources free for one named context by setting
            // "IsMissingResourcesFree_" plus that context.
            return CheckIfTutorialConditionIsTrue("IsMissingResourcesFree_" + strContext, false);
        }
        
        public bool ShouldPulseWorldEditAndShowArrow()
        {
            return CheckIfTutorialConditionIsTrue("ShouldPulseWorldEditAndShowArrow", false);
        }
        
        public bool ShouldShowRoadTutorial()
        {
            return CheckIfTutorialConditionIsTrue("ShouldShowRoadTutorial", false);
        }
        public bool ShouldShowRoadButtonArrow()
        {
            return CheckIfTutorialConditionIsTrue("ShouldShowRoadButtonArrow", false);
        }
        
        public bool ShouldPulseWorldEditBackButton()
        {
            return CheckIfTutorialConditionIsTrue("ShouldPulseWorldEditBackButton", false);
        }
        
        public bool ShouldPulseRestoreButton()
        {
            return CheckIfTutorialConditionIsTrue("ShouldPulseRestoreButton", false);
        }

        public bool ShouldPresentXPDooberBehindHUDBackplate()
        {
            return CheckIfTutorialConditionIsTrue("ShouldPresentXPDooberBehindHUDBackplate", false);
        }
        
        public bool ShouldShowResourceDisplay()
        {
            // Passes true as the second argument, matching the level bar display query below.
            return CheckIfTutorialConditionIsTrue("ShouldShowResourceDisplay", true);
        }
        
        public bool ShouldShowLevelBarDisplay()
        {
            return CheckIfTutorialConditionIsTrue("ShouldShowLevelBarDisplay", true);
        }
        
        public bool ShouldSuppressNewCardIndicators()
        {
            return CheckIfTutorialConditionIsTrue("ShouldSuppressNewCardIndicators", false);
        }
        
        public bool ShouldUseForcedOrders()
        {
            return CheckIfTutorialConditionIsTrue("ShouldUseForcedOrders", false);
        }
        
        public bool ShouldDisableStorageUpgradeBackButton(int iInventoryID)
        {
            // Suffixed with the inventory ID, like the other storage-upgrade keys.
            return CheckIfTutorialConditionIsTrue("ShouldDisableStorageUpgradeBackButton_" + iInventoryID, false);
        }
        
        public bool ShouldDisableProductionResources(string strResource)
        {
            return CheckIfTutorialConditionIsTrue("ShouldDisableProductionResources_" + strResource, false);
        }
        
        public bool ShouldShowSellAtAuctionHouseTutorialPresentation()
        {
            return CheckIfTutorialConditionIsTrue("ShouldShowSellAtAuctionHouseTutorialPresentation", false);
        }
        
        public bool IsCardFreeIfCannotAfford(CardSpec m_pSpec)
        {
            // Keyed by CardID, so this condition covers every card of the spec when the player
            // cannot afford it.
            return CheckIfTutorialConditionIsTrue("IsCardFreeIfCannotAfford_" + m_pSpec.CardID, false);
        }
        
        public bool IsBankLocked()
        {
            return CheckIfTutorialConditionIsTrue("IsBankLocked", false);
        }
        
        public bool IsMailboxLocked()
        {
            return CheckIfTutorialConditionIsTrue("IsMailboxLocked", false);
        }
        
        public bool IsTheaterLocked()
        {
            return CheckIfTutorialConditionIsTrue("IsTheaterLocked", false);
        }
        
        /// <summary>
        /// Depends only on the stored state, not on a condition, so it stays true from construction
        /// until a skip, StopTutorial or a restore sets Finished.
        /// </summary>
        public bool ShouldOverrideTimeOfDay()
        {
            return m_eTutorialState == TutorialManager.TutorialState.NotFinished;
        }

        /// <summary>
        /// The permission checks from here on return fixed values and ignore their arguments.
        /// </summary>
        public bool CanUpgradeBuildings()
        {
            return true;
        }
        
        public bool CanMoveBuildings()
        {
            return true;
        }

        public override bool IsTutorialFinished()
        {
            return m_eTutorialState == TutorialManager.TutorialState.Finished;
        }

        /// <summary>
        /// Always false, so the production tab is never disabled by the tutorial.
        /// </summary>
        public bool ShouldDisableProductionTab()
        {
            return false;
        }
        
        public bool DisallowSellingBuilding(string strWorldObjectID, int iInstanceID)
        {
            // This key is shaped differently from the others, with parentheses instead of a
            // leading underscore, e.g. "DisallowSellingBuilding(House_3)". Scripts must use this
            // exact form.
            return CheckIfTutorialConditionIsTrue(string.Format("DisallowSellingBuilding({0}_{1})", strWorldObjectID, iInstanceID), false);
        }
        
        public bool IsCardTutorialLocked(CardSpec pCardSpec)
        {
            return false;
        }
        
        public bool CanCollectStarterAward()
        {
            return true;
        }

        public bool CanCloseArrayMenu()
        {
            return true;
        }
        
        public bool IsBuildingSelectable(BuildingObject_Game pBuilding)
        {
            return true;
        }

        public bool CanCloseInvestMenu()
        {
            return true;
        }
        
        public bool CanExitWorldEditor()
        {
            return true;
        }

        public bool IsProductionStructureResourcesFreeToHurry(string strProductonStructureID)
        {
            // Builds the key with the shared prefix, so a change here reaches
            // SetTutorialCondition's indicator refresh.
            return CheckIfTutorialConditionIsTrue(sc_strResourcesFreeToHurryPrefix + strProductonStructureID, false);
        }

        /// <summary>
        /// Only the "BuildingConstruction" context can return true, through a per-instance
        /// condition. IsLandmarkRestoreHurryingFree always returns false, so "LandmarkRestore" and
        /// every other context give false.
        /// </summary>
        public override bool IsFreeToHurryBuilding(RALREVAN.WB.BuildingObject pBuildingObject, string strHurryContext)
        {
            // The key comes from the spec's unique ID and the object's instance ID, so only that
            // placed instance becomes free to hurry.
            if (strHurryContext == "BuildingConstruction" &&
                IsBuildingConstructionHurryingFree(pBuildingObject.Spec.UniqueWorldObjectID, pBuildingObject.ObjectID_Instance))
            {
                return true;
            }

            if (strHurryContext == "LandmarkRestore"
                && IsLandmarkRestoreHurryingFree())
            {
                return true;
            }

            return false;
        }
        
        public override bool ShouldSelectWorldObjectAfterPlacement(RALREVAN.WB.WorldObject pObjectCreated)
        {
            // Any object whose spec lists the "WaterWorks" special structure code is left
            // unselected after placement. Every other object follows the base rule.
            if(pObjectCreated.BaseSpec.SpecialStructureCodes.Contains("WaterWorks"))
            {
                return false;
            }
            else
            {
                return base.ShouldSelectWorldObjectAfterPlacement(pObjectCreated);
            }
        }
        
        public bool ShouldShowClearableIndicator()
        {
            // Also gates SetSelectedClearable, so while this is false the indicator is neither
            // moved nor removed.
            return CheckIfTutorialConditionIsTrue("ShouldShowClearableIndicator", false);
        }
        
        public bool ShouldShortenInventoryPopupIndicator()
        {
            return CheckIfTutorialConditionIsTrue("ShouldShortenInventoryPopupIndicator", false);
        }
        
        //
        // Methods for associating tutorial steps with certain actions
        //
        public void SetAnalyticEventForObjectSelection(string strUniqueWorldObjectID, string strAnalyticEvent)
        {
            // Enum.Parse throws ArgumentException unless the string is the exact TutorialStep
            // member name, such as "TutorialStep_01_0130_CollectGoldCoin", not the analytics
            // string. A later call for the same object ID replaces the earlier step.
            m_dct_strUniqueWorldObjectIDSelected_to_eTutorialStep[strUniqueWorldObjectID] = (TutorialStep) System.Enum.Parse(typeof(TutorialStep), strAnalyticEvent);
        }
        
        public void ClearAnalyticEventForObjectSelection(string strUniqueWorldObjectID)
        {
            // Removing an ID that was never registered does nothing.
            m_dct_strUniqueWorldObjectIDSelected_to_eTutorialStep.Remove(strUniqueWorldObjectID);
        }
        
        /// <summary>
        /// Matches on the spec's unique ID, so selecting any instance of that object logs the step.
        /// The mapping stays after logging, so repeated selections log again with a rising
        /// Repeat_Count.
        /// </summary>
        public override void Notify_WorldObjectSelected(RALREVAN.WB.WorldObject pWorldObject)
        {
            TutorialStep eStep;
            if(m_dct_strUniqueWorldObjectIDSelected_to_eTutorialStep.TryGetValue(pWorldObject.BaseSpec.UniqueWorldObjectID, out eStep))
            {
                LogTutorialStep(eStep, false);
            }
        }
        
        public void SetAnalyticEventForObjectDraggedOutOfVault(string strUniqueWorldObjectID, string strAnalyticEvent)
        {
            // Converts with ToEnum instead of Enum.Parse like the selection and button setters do.
            // Either way, the stored value is a TutorialStep, looked up later by the object ID.
            m_dct_strUniqueWorldObjectIDDraggedOutOfVault_to_eTutorialStep[strUniqueWorldObjectID] = strAnalyticEvent.ToEnum<TutorialStep>();
        }
        
        public void ClearAnalyticEventForObjectDraggedOutOfVault(string strUniqueWorldObjectID)
        {
            m_dct_strUniqueWorldObjectIDDraggedOutOfVault_to_eTutorialStep.Remove(strUniqueWorldObjectID);
        }
        
        /// <summary>
        /// Stored as a string and converted only when Notify_ClosedVaultWithoutDraggingOutCard
        /// fires.
        /// </summary>
        public void SetAnalyticEventForClosingVaultWithoutDrag(string strAnalyticEvent)
        {
            m_strAnalyticEventForClosingVaultWithoutDrag = strAnalyticEvent;
        }
        
        public void ClearAnalyticEventForClosingVaultWithoutDrag()
        {
            m_strAnalyticEventForClosingVaultWithoutDrag = null;
        }
        
        /// <summary>
        /// Null from the matching Clear method turns the attempt notification back into a no-op.
        /// </summary>
        public void SetAnalyticEventForAttemptToClearClearable(string strAnalyticEvent)
        {
            m_strAnalyticEventForAttemptToClearClearable = strAnalyticEvent;
        }
        
        public void ClearAnalyticEventForAttemptToClearClearable()
        {
            m_strAnalyticEventForAttemptToClearClearable = null;
        }
        
        public void SetAnalyticEventForConfirmingRoadPlacement(string strAnalyticEvent)
        {
            m_strAnalyticEventForConfirmingRoadPlacement = strAnalyticEvent;
        }
        
        public void ClearAnalyticEventForConfirmingRoadPlacement()
        {
            m_strAnalyticEventForConfirmingRoadPlacement = null;
        }
        
        public void SetAnalyticEventForCancelingRoadPlacement(string strAnalyticEvent)
        {
            m_strAnalyticEventForCancelingRoadPlacement = strAnalyticEvent;
        }
        
        public void ClearAnalyticEventForCancelingRoadPlacement()
        {
            m_strAnalyticEventForCancelingRoadPlacement = null;
        }
        
        /// <summary>
        /// Logs the registered step on every drag of that object ID until the mapping is cleared.
        /// </summary>
        public void Notify_ObjectDraggedOutOfVault(string strObjectID)
        {
            TutorialStep eStep;
            if(m_dct_strUniqueWorldObjectIDDraggedOutOfVault_to_eTutorialStep.TryGetValue(strObjectID, out eStep))
            {
                LogTutorialStep(eStep, false);
            }
        }
        
        public void SetAnalyticEventForButtonPressed(string strButtonContext, string strAnalyticEvent)
        {
            // Uses the same exact-name rule as SetAnalyticEventForObjectSelection, and replaces
            // any step already set for the context.
            m_dct_strButtonContext_to_eAnalyticEventToSend[strButtonContext] = (TutorialStep) System.Enum.Parse(typeof(TutorialStep), strAnalyticEvent);
        }
        
        public void ClearAnalyticEventForButtonPressed(string strButtonContext)
        {
            m_dct_strButtonContext_to_eAnalyticEventToSend.Remove(strButtonContext);
        }
        
        public void SetActionForButtonPressed(string strButtonContext, string strAction)
        {
            // The action name is stored as given and tracked on each press of the context.
            m_dct_strButtonContext_to_eActionToTrack[strButtonContext] = strAction;
        }
        
        public void ClearActionForButtonPressed(string strButtonContext)
        {
            m_dct_strButtonContext_to_eActionToTrack.Remove(strButtonContext);
        }
        
        /// <summary>
        /// The base handler runs first, then the registered step is logged, then the action is
        /// tracked. A context can trigger either one, both, or neither.
        /// </summary>
        public override void Notify_ButtonPressed(string strButtonContext)
        {
            base.Notify_ButtonPressed(strButtonContext);
            
            TutorialStep eStep;
            if(m_dct_strButtonContext_to_eAnalyticEventToSend.TryGetValue(strButtonContext, out eStep))
            {
                LogTutorialStep(eStep, false);
            }
            
            string strAction;
            if(m_dct_strButtonContext_to_eActionToTrack.TryGetValue(strButtonContext, out strAction))
            {
                // The three extra arguments are passed exactly as shown for every tracked press.
                ActionTracker.Get.TrackAction(strAction, 1, true, true);
            }
        }
        
        public void SetAnalyticEventForOpeningNotEnoughResourcesMenu(string strContext, string strAnalyticEvent)
        {
            // The context used here must already be reduced: all "ClearableTool:…" contexts arrive
            // as "ClearableTool", so register that form.
            m_dct_strContextForOpeningNotEnoughResourcesMenu_to_eTutorialStep[strContext] = strAnalyticEvent.ToEnum<TutorialStep>();
        }
        
        public void ClearAnalyticEventForOpeningNotEnoughResourcesMenu(string strContext)
        {
            m_dct_strContextForOpeningNotEnoughResourcesMenu_to_eTutorialStep.Remove(strContext);
        }
        
        public void SetAnalyticEventForClosingNotEnoughResourcesMenuWithoutPurchase(string strContext, string strAnalyticEvent)
        {
            m_dct_strContextForClosingNotEnoughResourcesMenu_to_eTutorialStep[strContext] = strAnalyticEvent.ToEnum<TutorialStep>();
        }
        
        public void ClearAnalyticEventForClosingNotEnoughResourcesMenuWithoutPurchase(string strContext)
        {
            m_dct_strContextForClosingNotEnoughResourcesMenu_to_eTutorialStep.Remove(strContext);
        }
        
        public void SetAnalyticEventForPurchasingInNotEnoughResourcesMenu(string strContext, string strAnalyticEvent)
        {
            m_dct_strContextForPurchasingInNotEnoughResourcesMenu_to_eTutorialStep[strContext] = strAnalyticEvent.ToEnum<TutorialStep>();
        }
        
        public void ClearAnalyticEventForPurchasingInNotEnoughResourcesMenu(string strContext)
        {
            m_dct_strContextForPurchasingInNotEnoughResourcesMenu_to_eTutorialStep.Remove(strContext);
        }
        
        /// <summary>
        /// Inventory 0 maps to the depot step and inventory 1 to the warehouse step, each logged
        /// only while its "SendAnalyticEventOn…PreUpgrade" condition is true. For any other ID the
        /// context stays null, so the placeholder step set first is never logged. For example, ID 1
        /// with its condition true logs TutorialStep_05_0420_TapUpgradeWarehouse.
        /// </summary>
        public override void Notify_UpgradeButtonInStorageMenuClicked(int iInventoryID)
        {
            string strTrackContext = null;
            TutorialStep eStep = TutorialStep.TutorialStep_01_0010_IntroMovieStart;
            
            if(iInventoryID == 0)
            {
                strTrackContext = "SendAnalyticEventOnDepotPreUpgrade";
                eStep = TutorialStep.TutorialStep_03_0260_TapUpgradeDepot;
            }
            else if(iInventoryID == 1)
            {
                strTrackContext = "SendAnalyticEventOnWarehousePreUpgrade";
                eStep = TutorialStep.TutorialStep_05_0420_TapUpgradeWarehouse;
            }
            
            if(strTrackContext != null && CheckIfTutorialConditionIsTrue(strTrackContext, false))
            {
                LogTutorialStep(eStep, false);
            }
        }
        
        /// <summary>
        /// Logs on each close without a drag while a step is registered.
        /// </summary>
        public void Notify_ClosedVaultWithoutDraggingOutCard()
        {
            if(m_strAnalyticEventForClosingVaultWithoutDrag != null)
            {
                LogTutorialStep(m_strAnalyticEventForClosingVaultWithoutDrag.ToEnum<TutorialStep>(), false);
            }
        }
        
        /// <summary>
        /// A null context is ignored. A context such as "ClearableTool:Axe" is reduced to
        /// "ClearableTool" before lookup, so every clearing tool shares one registered step.
        /// </summary>
        public void Notify_NotEnoughResourcesMenuOpened(string strContext)
        {
            if(strContext != null)
            {
                if(strContext.StartsWith("ClearableTool:"))
                {
                    strContext = "ClearableTool";
                }
                
                TutorialStep eStep;
                if(m_dct_strContextForOpeningNotEnoughResourcesMenu_to_eTutorialStep.TryGetValue(strContext, out eStep))
                {
                    LogTutorialStep(eStep, false);
                }
            }
        }
        
        /// <summary>
        /// Uses the same null check and "ClearableTool" reduction as the open notification, but
        /// looks the context up in the closed-without-purchase map.
        /// </summary>
        public void Notify_NotEnoughResourcesMenuClosedWithoutPurchase(string strContext)
        {
            if(strContext != null)
            {
                if(strContext.StartsWith("ClearableTool:"))
                {
                    strContext = "ClearableTool";
                }
                
                TutorialStep eStep;
                if(m_dct_strContextForClosingNotEnoughResourcesMenu_to_eTutorialStep.TryGetValue(strContext, out eStep))
                {
                    LogTutorialStep(eStep, false);
                }
            }
        }
        
        /// <summary>
        /// Same handling again, looked up in the purchase map, so one context can log separate
        /// steps for opening, closing and buying.
        /// </summary>
        public void Notify_NotEnoughResourcesMenuClosedViaPurchase(string strContext)
        {
            if(strContext != null)
            {
                if(strContext.StartsWith("ClearableTool:"))
                {
                    strContext = "ClearableTool";
                }
                
                TutorialStep eStep;
                if(m_dct_strContextForPurchasingInNotEnoughResourcesMenu_to_eTutorialStep.TryGetValue(strContext, out eStep))
                {
                    LogTutorialStep(eStep, false);
                }
            }
        }
        
        /// <summary>
        /// Fires the registered step on every attempt while one is set, whether or not the clearing
        /// then succeeds.
        /// </summary>
        public override void Notify_AttemptingToClearClearable()
        {
            if(m_strAnalyticEventForAttemptToClearClearable != null)
            {
                LogTutorialStep(m_strAnalyticEventForAttemptToClearClearable.ToEnum<TutorialStep>(), false);
            }
        }
        
        public bool CanRunQueueExpandModule()
        {
            // Passes true as the second argument, like the HUD display queries.
            return CheckIfTutorialConditionIsTrue("CanRunQueueExpandModule", true);
        } 
        
        #endregion //Public API

        #region Private Helpers

        /// <summary>
        /// Helper methods
        /// </summary>
        private bool IsBuildingConstructionHurryingFree(string strWorldObjectID, int iInstanceID)
        {
            // Uses the object_instance key pattern. IsFreeToHurryBuilding only asks this for the
            // "BuildingConstruction" context.
            return CheckIfTutorialConditionIsTrue("IsBuildingConstructionHurryingFree_" + strWorldObjectID + "_" + iInstanceID, false);
        }

        private bool IsLandmarkRestoreHurryingFree()
        {
            // Fixed false with no condition behind it, which keeps the "LandmarkRestore" branch of
            // IsFreeToHurryBuilding from ever returning true.
            return false;
        }

        /// <summary>
        /// Coroutine Helpers
        /// </summary>
        private IEnumerator SetCurrentTutorialFocusImpl(RALREVAN.WB.Person pPerson)
        {
            // The delay is read from tuning each time. A zero or negative delay assigns the focus
            // without waiting; otherwise WaitForSeconds waits in scaled game time first.
            float fDelay = JSONData.Get.Tuning_Game.Tutorial.FocusDelay;
            if (fDelay > 0f)
            {
                yield return new WaitForSeconds(fDelay);
            }
            m_pCurrentTutorialFocus_Person = pPerson;
        }

        /// <summary>
        /// Same delay rule as the person overload, but it fills the world-object slot that
        /// HandleTutorialFocus checks first.
        /// </summary>
        private IEnumerator SetCurrentTutorialFocusImpl(RALREVAN.WB.WorldObject pWorldObject)
        {
            float fDelay = JSONData.Get.Tuning_Game.Tutorial.FocusDelay;
            if (fDelay > 0f)
            {
                yield return new WaitForSeconds(fDelay);
            }
            m_pCurrentTutorialFocus_WorldObject = pWorldObject;
        }
        #endregion //Private Helpers
    }
}
