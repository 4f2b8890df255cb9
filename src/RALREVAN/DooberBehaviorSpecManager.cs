/*
 * Loads doober behavior, animation, ejection and context tables into lookup maps and answers
 * queries against them. Initialize reads the "Default" sheet into behaviors indexed by resource
 * category and then context category, and groups "Anim Keys" rows into curve data per key. It then
 * attaches ejection specs to behaviors and maps each context to its category and delay data. Both
 * behavior lookups first translate a context to its category, so a queried context must come from
 * the "Contexts" sheet or the lookup throws. Calling Initialize again with the same non-empty
 * "Contexts" sheet throws on that sheet's Add calls.
 */
using UnityEngine;
using System.Collections.Generic;
using RALREVAN;

namespace RALREVAN
{
    public class DooberBehaviorSpecManager : GameComponent
    {
        // Fields.
        private static DooberBehaviorSpecManager s_instance;

        // Instance.
        private List<DooberBehaviorSpec> m_lst_pDooberBehaviors = new List<DooberBehaviorSpec>();

        /// <summary>
        /// Two-level index from resource category, then context category, to the single behavior
        /// for that pair.
        /// </summary>
        private Dictionary<string, Dictionary<string, DooberBehaviorSpec>> m_dct_strResourceCategory_to_strContextCategory_to_pBehavior = new Dictionary<string, Dictionary<string, DooberBehaviorSpec>>();

        private Dictionary<string, MultidimensionalCurveData> m_dct_strAnimKey_to_pAnim = new Dictionary<string, MultidimensionalCurveData>();


        /// <summary>
        /// Maps a context name to its context category, which is the first step of both behavior
        /// lookups.
        /// </summary>
        private Dictionary<string, string> m_dct_strDooberContext_to_strDooberContextCategory = new Dictionary<string, string>();

        private Dictionary<string, DooberDelaySpec> m_dct_strDooberContext_to_pDelayData = new Dictionary<string, DooberDelaySpec>();



        // Constructors.
        #region

        public DooberBehaviorSpecManager()
        {
            s_instance = this;
        }
        
        static DooberBehaviorSpecManager ()
        {
        }



        #endregion
        // Properties.
        public static DooberBehaviorSpecManager Get
        {
            get
            {
                return s_instance;
            }
        }



        // Finalizers.
        ~DooberBehaviorSpecManager ()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }



        //
        public void Initialize (Dictionary<string, List<Dictionary<string, string>>> dct_lst_DooberBehaviors) {
            
            // A null table set leaves every map empty. A table set lacking any of the four named
            // sheets throws KeyNotFoundException at that sheet's indexer.
            if (dct_lst_DooberBehaviors == null) {
                return;
            }
            
            
            
            // Behaviors.
            foreach (Dictionary<string, string> dct_rowData in dct_lst_DooberBehaviors["Default"]) {
                
                DooberBehaviorSpec pBehavior = new DooberBehaviorSpec(dct_rowData);

                m_lst_pDooberBehaviors.Add(pBehavior);
                                
                Dictionary<string, DooberBehaviorSpec> dct_strContextCategory_to_pBehavior = m_dct_strResourceCategory_to_strContextCategory_to_pBehavior.TryGetValueOrInsertAndReturnNew(pBehavior.DooberResourceCategory);
                // Add throws if the inner map already holds this context category, so each
                // resource and context category pair names one behavior.
                dct_strContextCategory_to_pBehavior.Add(pBehavior.DooberContextCategory, pBehavior);
                
                
            }
            

            
            // Anims.
            string strAnimKey = null;
            HashSet<string> hash_strAnimKeys_Found = new HashSet<string>();
            foreach (Dictionary<string, string> dct_rowData in dct_lst_DooberBehaviors["Anim Keys"]) {
                
                // Only the first row of each animation carries a key, and blank-key rows reuse the
                // last key seen. For example, rows keyed A, blank, blank, B send three rows to A's
                // curve data and one to B's.
                string strAnimKey_tmp = dct_rowData.GetString_Optional("Anim Key");
                if (!(string.IsNullOrEmpty(strAnimKey_tmp))) {
                    hash_strAnimKeys_Found.Add(strAnimKey_tmp);
                    strAnimKey = strAnimKey_tmp;
                }
                
                MultidimensionalCurveData pAnim = m_dct_strAnimKey_to_pAnim.TryGetValueOrInsertAndReturnNew(strAnimKey);
                pAnim.ParseRow(dct_rowData);
            }
            
            
            // Do multidimensional anim data post-read organization.
            foreach (KeyValuePair<string, MultidimensionalCurveData> kvp in m_dct_strAnimKey_to_pAnim) {
                // Runs only after all rows are parsed, because one key's data can span several
                // rows.
                kvp.Value.PostReadOrganize();
            }
            

            
            // Ejection keys.
            Dictionary<string, DooberEjectionSpec> dct_strEjectionKey_to_pEjectionSpec = new Dictionary<string, DooberEjectionSpec>();
            foreach (Dictionary<string, string> dct_rowData in dct_lst_DooberBehaviors["Ejection Keys"]) {
                DooberEjectionSpec pData = new DooberEjectionSpec(dct_rowData);
                // The ejection specs are indexed only for the linking pass below, and a duplicate
                // ejection key throws.
                dct_strEjectionKey_to_pEjectionSpec.Add(pData.EjectionKey, pData);
            }
            
            foreach (DooberBehaviorSpec pDooberBehavior in m_lst_pDooberBehaviors) {
                if (!(string.IsNullOrEmpty(pDooberBehavior.EjectionKey))) {
                    // Behaviors with no ejection key get no spec. A key missing from the "Ejection
                    // Keys" sheet throws KeyNotFoundException.
                    pDooberBehavior.SetEjectionSpec(dct_strEjectionKey_to_pEjectionSpec[pDooberBehavior.EjectionKey]);
                }
            }
            
            
            
            // Contexts.
            foreach (Dictionary<string, string> dct_rowData in dct_lst_DooberBehaviors["Contexts"]) {
                string strContext = dct_rowData.GetString("Doober Context");
                // Context names must be unique across rows, since both context maps use Add.
                m_dct_strDooberContext_to_strDooberContextCategory.Add(strContext, dct_rowData.GetString("Doober Context Category"));
                
                DooberDelaySpec pData = new DooberDelaySpec(dct_rowData);
                m_dct_strDooberContext_to_pDelayData.Add(strContext, pData);
            }
            
        }



        //
        // Hardcore fast.
        public DooberBehaviorSpec GetDooberBehaviorSpecForResourceCategoryAndContext (string strDooberResourceCategory, string strDooberContext) {
            
            // Throws KeyNotFoundException for a context not loaded from the "Contexts" sheet. For
            // example, context "A" with category "C" resolves to the behavior stored under this
            // resource category and "C".
            string strDooberContextCategory = m_dct_strDooberContext_to_strDooberContextCategory[strDooberContext];
            
           Dictionary<string, DooberBehaviorSpec> dct_strContextCategory_to_pBehavior = m_dct_strResourceCategory_to_strContextCategory_to_pBehavior.TryGetValueOrReturnDefault(strDooberResourceCategory);
            
            // The null check covers a resource category with no behaviors, and an unknown context
            // category yields the lookup's default.
            return (
                (dct_strContextCategory_to_pBehavior != null) 
                    ? dct_strContextCategory_to_pBehavior.TryGetValueOrReturnDefault(strDooberContextCategory) 
                    : null
            );
        }



        // Hardcore fast.
        public DooberBehaviorSpec GetDooberBehaviorSpecForResourceCodeAndContext (string strResourceCode, string strDooberContext) {
            
            string strDooberContextCategory = m_dct_strDooberContext_to_strDooberContextCategory[strDooberContext];
            
            // Otherwise the same as the category lookup, except the resource category is read from
            // the resource spec for this code.
            string strDooberResourceCategory = ResourceSpecManager.Get.GetResourceSpec(strResourceCode).DooberResourceCategory;
            Dictionary<string, DooberBehaviorSpec> dct_strContextCategory_to_pBehavior = m_dct_strResourceCategory_to_strContextCategory_to_pBehavior.TryGetValueOrReturnDefault(strDooberResourceCategory);
            
            return (
                (dct_strContextCategory_to_pBehavior != null) 
                    ? dct_strContextCategory_to_pBehavior.TryGetValueOrReturnDefault(strDooberContextCategory) 
                    : null
            );
        }
        
        
        
        //
        public DooberDelaySpec GetDelayDataForContext (string strDooberContext) {
            // The indexer throws for an unknown context rather than returning null.
            return m_dct_strDooberContext_to_pDelayData[strDooberContext];
        }
        
        
        
        //
        public MultidimensionalCurveData GetPresentationAnim (string strAnimKey) {
            // Unlike the context lookups, an unknown animation key returns the default instead of
            // throwing.
            return m_dct_strAnimKey_to_pAnim.TryGetValueOrReturnDefault(strAnimKey);
        }
    }
}
