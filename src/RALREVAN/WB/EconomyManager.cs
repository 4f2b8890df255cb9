/*
 * Extends the base economy manager with three resource functions resolved through the production
 * pipeline, global parameters for the player's xp level and the sc and hc wallet counts, and a
 * level gate on fixed collections. Initialize registers the function templates, which map each
 * name to its parameter types, before the base initialization runs. InitializeGlobalParameters
 * seeds the level and wallet values, and Notify_LevelUp and Notify_ResourcesChanged must be called
 * afterwards to keep them current. GetResourceFromFunction dispatches on the function name and
 * hands unknown names to the base class.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

using RALREVAN.Util;
using static RALREVAN.Util.Math;

namespace RALREVAN.WB
{
    /// <summary>
    /// Singleton: the most recently constructed instance is the one Get returns.
    /// </summary>
    public class EconomyManager : RALREVAN.EconomyManager
    {
        //===============================================================================
        // CLASS INITIALIZATION
        //===============================================================================
        #region Class initialization
        static EconomyManager s_instance = null;
        public static EconomyManager Get { get { return EconomyManager.s_instance; } }
        #endregion

        //===============================================================================
        // CONSTRUCTION, DESTRUCTION
        //===============================================================================
        #region Construction, Destruction
        public EconomyManager() { EconomyManager.s_instance = this; }
        /// <summary>
        /// Only clears the static if it still points here, so a newer instance keeps its
        /// registration.
        /// </summary>
        ~EconomyManager() { if (ReferenceEquals(EconomyManager.s_instance, this)) EconomyManager.s_instance = null; }
        #endregion

        //===============================================================================
        // DATA
        //===============================================================================
        #region Data
        Dictionary<string, Type[]> m_dct_strResourceFunctionName_to_tParameterTypes = new Dictionary<string, Type[]>
        {
            { "RandomUnlockedProdGood", new Type[] { typeof(string) } },
            { "RandomUnlockedProdGood_ByTime", new Type[] { typeof(string), typeof(string) } },
            { "MostTimeIntensiveProdGood", new Type[] { typeof(string) } },
        };
        #endregion

        //===============================================================================
        // NOTIFICATIONS
        //===============================================================================
        #region Notifications
        #endregion

        //===============================================================================
        // OPERATION
        //===============================================================================
        #region Operation
        public override void Initialize(Dictionary<string, List<Dictionary<string, string>>> dct_lst_EconomyData)
        {
            // The three function templates each declare string parameters only: one tag string,
            // plus a difficulty name for the "_ByTime" variant.
            AddResourceFunctionTemplates(m_dct_strResourceFunctionName_to_tParameterTypes);
            base.Initialize(dct_lst_EconomyData);
        }

        public override void InitializeGlobalParameters()
        {
            base.InitializeGlobalParameters();
            // Seeds the level and wallet globals. Later changes reach them only through the two
            // Notify methods below.
            SetGlobalParameter("USER_LEVEL", LevelManager.Get.GetLevel("xp"));
            SetGlobalParameter("WALLET_sc", ResourceManager.Get.GetResourceCount("sc"));
            SetGlobalParameter("WALLET_hc", ResourceManager.Get.GetResourceCount("hc"));
        }

        public void Notify_LevelUp()
        { SetGlobalParameter("USER_LEVEL", LevelManager.Get.GetLevel("xp")); }

        /// <summary>
        /// Only "sc" and "hc" update a global; other resource codes are ignored.
        /// </summary>
        public void Notify_ResourcesChanged(string strResourceCode)
        {
            if (strResourceCode == "sc")
                SetGlobalParameter("WALLET_sc", ResourceManager.Get.GetResourceCount("sc"));
            if (strResourceCode == "hc")
                SetGlobalParameter("WALLET_hc", ResourceManager.Get.GetResourceCount("hc"));
        }

        protected override bool IsCollectionEligible(WeightedObject wo)
        {
            bool bBaseEligibility = base.IsCollectionEligible(wo);
            if (bBaseEligibility == false)
                return false;

            // Every candidate is assumed to be an AdditionalCollectionInfo. Any other type leaves
            // pInfo null, and the next line throws.
            AdditionalCollectionInfo pInfo = wo as AdditionalCollectionInfo;
            if(pInfo.FixedCollection != null)
            {
                int iCurLevel = LevelManager.Get.GetLevel("xp", false);

                // A fixed collection is eligible only when its single resource's ItemLevel is at
                // most the current xp level; for example, ItemLevel 5 at level 4 is rejected.
                // Collections without a fixed collection pass once the base check passes.
                ResourceSpec pResourceSpec = ResourceSpecManager.Get.GetResourceSpec(pInfo.FixedCollection.GetOnlyResource());
                return (pResourceSpec.ItemLevel <= iCurLevel);
            }

            return true;
        }

        protected override string GetResourceFromFunction(string strFunctionName, object[] ary_oFunctionParameters, Dictionary<string, object> ContextualParameters)
        {
            if (strFunctionName == "RandomUnlockedProdGood")
            {
                // The first parameter is the tag string passed through to the production pipeline.
                string strTags = ary_oFunctionParameters[0] as string;
                return ProductionPipelineManager.Get.GetRandomProductionGood(strTags);
            }
            else if (strFunctionName == "RandomUnlockedProdGood_ByTime")
            {
                string strTags = ary_oFunctionParameters[0] as string;
                string strDifficulty = ary_oFunctionParameters[1] as string;
                // The difficulty text must match a ProductionGoodDifficulty member name exactly,
                // since Enum.Parse is case-sensitive here; otherwise it throws.
                ProductionGoodDifficulty eDifficulty = (ProductionGoodDifficulty) Enum.Parse(typeof(ProductionGoodDifficulty), strDifficulty);
                return ProductionPipelineManager.Get.GetRandomProductionGoodForDifficulty(eDifficulty, strTags);
            }
            else if (strFunctionName == "MostTimeIntensiveProdGood")
            {
                string strTags = ary_oFunctionParameters[0] as string;
                return ProductionPipelineManager.Get.GetMostTimeIntensiveProductionGood(strTags);
            }
            // Any name not handled above falls back to the base economy manager's functions.
            return base.GetResourceFromFunction(strFunctionName, ary_oFunctionParameters, ContextualParameters);
        }
        #endregion
    }
}
