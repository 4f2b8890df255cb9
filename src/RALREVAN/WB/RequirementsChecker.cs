/*
 * Extends the TK2D requirements checker with game-specific terms. Evaluate turns a quest status, a
 * structure count, a player level, a building state, a menu check or a similar term into a string.
 * The argument is the text between '(' and ')'. The first keyword found anywhere in the expression
 * picks the branch, so branch order decides which term wins when an expression mentions two.
 * Counts come back as decimal strings, and anything unmatched goes to the base Evaluate. The
 * helpers split comma-separated arguments for the building, production structure and menu terms.
 */
using System;
using UnityEngine;
using System.Diagnostics;


using RALREVAN.Util;
using RALREVAN.TK2D;

namespace RALREVAN.WB
{
    public class RequirementsChecker : TK2D.RequirementsChecker
    {
        private static RequirementsChecker s_instance;

        public RequirementsChecker()
            : base()
        {
            s_instance = this;
        }
        ~RequirementsChecker()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }
        public static RequirementsChecker Get
        {
            get
            {
                return s_instance;
            }
        }

        protected override string Evaluate(string strExpression)
        {
            // For example, "BuildingLevel(house, 2)" gives "house, 2", which
            // GetBuildingFromParameters later splits into an object ID and an instance number.
            string strParameters = RALREVAN.Util.Text.GetTextBetweenCharacters(strExpression, '(', ')');
            if (strExpression.Contains("QuestStatus"))
            {
                return QuestManager.Get.GetQuest(strParameters).Status.ToString();
            }
            else if (strExpression.Contains("StructuresBuilt"))
            {
                // Each Structures term reads a different count from the same special-structure
                // status, which is looked up by the argument.
                int iCount = WB2D.WorldObjectManager.Get.GetSpecialStructureStatus(strParameters).GetNumStructuresFullyConstructed();
                return iCount.ToString();
            }
            else if (strExpression.Contains("StructuresInWorld"))
            {
                int iCount = WB2D.WorldObjectManager.Get.GetSpecialStructureStatus(strParameters).GetNumStructuresInWorld();
                return iCount.ToString();
            }
            else if (strExpression.Contains("StructuresWaitingForConstructionCompletion"))
            {
                int iCount = WB2D.WorldObjectManager.Get.GetSpecialStructureStatus(strParameters).GetNumStructuresWaitingForConstructionCompletion();
                return iCount.ToString();
            }
            else if (strExpression.Contains("StructuresRestored"))
            {
                int iCount = WB2D.WorldObjectManager.Get.GetSpecialStructureStatus(strParameters).GetNumStructuresFullyRestored();
                return iCount.ToString();
            }
            else if (strExpression.Contains("StructuresRestoring"))
            {
                int iCount = WB2D.WorldObjectManager.Get.GetSpecialStructureStatus(strParameters).GetNumStructuresRestoring();
                return iCount.ToString();
            }
            else if (strExpression.Contains("StructuresWaitingForRestoreCompletion"))
            {
                int iCount = WB2D.WorldObjectManager.Get.GetSpecialStructureStatus(strParameters).GetNumStructuresWaitingForRestoreCompletion();
                return iCount.ToString();
            }
            else if (strExpression.Contains("UserLevel"))
            {
                // The "xp" level is read, whatever the argument says.
                int iLevel = LevelManager.Get.GetLevel("xp", false);
                return iLevel.ToString();
            }
            else if (strExpression.Contains("LandSectionStatus"))
            {
                // Reports Unlocked for any argument; the section named in the expression is never
                // consulted.
                return LandSectionStatus.Unlocked.ToString();
            }
            else if (strExpression.Contains("VariableValue"))
            {
                int iCount = GlobalVariableManager.Get.GetVariable(strParameters);
                return iCount.ToString();
            }
            else if (strExpression.Contains("ResourceStorageLevel"))
            {
                // The argument must be a plain integer, otherwise int.Parse throws
                // FormatException.
                int iCount = StorageCapacityManager.Get.GetCurrentStorageLevel(int.Parse(strParameters));
                return iCount.ToString();
            }
            else if (strExpression.Contains("HasChangedWorldName"))
            {
                bool bHasChangedName = IdentityManager.Get.UserHasChangedName;
                return bHasChangedName.ToString();
            }
            else if (strExpression.Contains("BuildingLevel"))
            {
                BuildingObject pBuildingObject = GetBuildingFromParameters(strParameters);
                if (pBuildingObject == null)
                {
                    // A missing object, or one that is not a building, reads as level 0 instead of
                    // failing the evaluation.
                    return "0";
                }
                int iLevel = pBuildingObject.Level;
                return iLevel.ToString();
            }
            else if (strExpression.Contains("BuildingSubLevel"))
            {
                BuildingObject pBuildingObject = GetBuildingFromParameters(strParameters);
                if (pBuildingObject == null)
                {
                    return "0";
                }
                int iSubLevelSteps = pBuildingObject.SubLevelSteps;
                return iSubLevelSteps.ToString();
            }
            else if (strExpression.Contains("BuildingUpgradeOrder"))
            {
                BuildingObject pBuildingObject = GetBuildingFromParameters(strParameters);
                if (pBuildingObject != null)
                {
                    ResourceCollection pResourceCollection = pBuildingObject.GetResourceRequirementForUpgrade();
                    // The result is an empty string both when the building is missing and when it
                    // has no upgrade requirement.
                    return pResourceCollection == null ? string.Empty : pResourceCollection.ToString();
                }
                return string.Empty;
            }
            else if (strExpression.Contains("BuildingExists"))
            {
                BuildingObject pBuildingObject = GetBuildingFromParameters(strParameters);
                return (pBuildingObject != null).ToString();
            }
            else if (strExpression.Contains("NPCWorldVisits"))
            {
                int iVisits = NPCWorldManager.Get.GetNumTimesVisitedNPCWorld(true);
                return iVisits.ToString();
            }
            else if (strExpression.Contains("Dialog_Box"))
            {
                // Unlike the other flag terms, this one returns "1" or "0", because the bool goes
                // through Convert.ToInt32 before ToString.
                int iIsDialogActive = System.Convert.ToInt32(DirectorScriptRunner.Get.IsCharacterDialogActive(strParameters));
                return iIsDialogActive.ToString();
            }
            else if (strExpression.Contains("IsMenuOpen"))
            {
                string strMenu = GetMenuFromParameters(strParameters);
                bool bIsMenuOpen = IsMenuOpen(strMenu);
                return bIsMenuOpen.ToString();
            }
            else if (strExpression.Contains("IsInventoryFullMessageForDepotOrWarehouseShowing"))
            {
                // Without the InventoryFull floating text the answer is "False", whatever the
                // inventory ID. With that text, an inventory ID of 0 or 1 gives "True" and any
                // other ID gives "False".
                if (TK2D.FloatingTextManager.Get.DoesTextExist("InventoryFull"))
                {
                    int iInventoryID = TutorialManager.Get.GetInventoryIDForInventoryFullMessage();
                    bool bIsDepotOrWarehouse = iInventoryID == 0 || iInventoryID == 1; // Important! Hardcoded.
                    return bIsDepotOrWarehouse.ToString();
                }
                else
                {
                    return false.ToString();
                }
            }
            else if (strExpression.Contains("NumPurchasedQueueSlots"))
            {
                string strUniqueWorldObjectID = GetProductionStructureFromParameters(strParameters);
                // The first comma-separated field is taken, untrimmed, as the unique world object
                // ID.
                return ProductionStructureManager.Get.GetNumberOfQueueExpansions(strUniqueWorldObjectID).ToString();
            }
            else
            {
                return base.Evaluate(strExpression);
            }
        }

        /// <summary>
        /// Expects "ID, instance", and trims both fields. Fewer than two fields throws
        /// IndexOutOfRangeException, and a non-integer instance throws FormatException. The world
        /// object is cast with 'as', so an object that is not a BuildingObject yields null, just
        /// like a missing one.
        /// </summary>
        protected BuildingObject GetBuildingFromParameters(string strParameters)
        {
            string[] asParameters = strParameters.Split(new char[] { ',' });
            string strObjectID = asParameters[0].Trim();
            int iInstance = int.Parse(asParameters[1].Trim());

            WorldObject pWorldObject = WorldObjectOrganizer.Get.GetWorldObjectWithIDAndInstance(strObjectID, iInstance);
            BuildingObject pBuildingObject = pWorldObject as BuildingObject;

            return pBuildingObject;
        }

        /// <summary>
        /// Virtual so that a derived checker can answer; this class reports every menu as closed.
        /// </summary>
        protected virtual bool IsMenuOpen(string strMenu)
        {
            return false;
        }

        /// <summary>
        /// Unlike GetBuildingFromParameters, this does not trim: "id, 2" yields "id", but " id"
        /// keeps its leading space. Without a comma, the whole string is returned.
        /// </summary>
        protected string GetProductionStructureFromParameters(string strParameters)
        {
            string[] asParameters = strParameters.Split(new char[] { ',' });
            string strUniqueWorldObjectID = asParameters[0];

            return strUniqueWorldObjectID;
        }


        /// <summary>
        /// Same rule as GetProductionStructureFromParameters: the first comma-separated field,
        /// untrimmed.
        /// </summary>
        private string GetMenuFromParameters(string strParameters)
        {
            string[] asParameters = strParameters.Split(new char[] { ',' });
            return asParameters[0];
        }
    }
}
