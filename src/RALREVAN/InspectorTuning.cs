/*
 * Holds tuning values set in the Unity inspector: timings, speeds and curves for character
 * dialogs, plus a list of named curves. Awake registers the instance for Get and OnDestroy clears
 * it. Initialize must run before GetCurve, since it copies the Curves list into the lookup table.
 */
using UnityEngine;
using System.Collections.Generic;

namespace RALREVAN
{
    public class InspectorTuning : BaseBehaviour
    {
        static private InspectorTuning s_instance;

        public Tuning_CharacterDialog CharacterDialogs;
        public List<ContextAndCurve> Curves;

        /// <summary>
        /// Filled by Initialize. A duplicate Context, or a second Initialize call, makes
        /// Dictionary.Add throw.
        /// </summary>
        private Dictionary<string, AnimationCurve> m_dct_strContext_to_pCurve = new Dictionary<string, AnimationCurve>();

        //========================================================================
        public static InspectorTuning Get { get { return s_instance; } }

        //========================================================================
        protected virtual void Awake() 
        {
            s_instance = this;
        }
        //========================================================================
        protected virtual void OnDestroy () 
        { 
            s_instance = null; 
        }

        //========================================================================
        public virtual void Initialize()
        {
            if (Curves != null)
            {
                foreach (ContextAndCurve curve in Curves)
                {
                    m_dct_strContext_to_pCurve.Add(curve.Context, curve.Curve);
                }
            }
        }

        //========================================================================
        public AnimationCurve GetCurve(string strContext)
        {
            // Looks up the context string in the table built by Initialize.
            return m_dct_strContext_to_pCurve.TryGetValueOrReturnDefault(strContext);
        }

        //========================================================================
        [System.Serializable]
        public class Tuning_CharacterDialog
        {
            /// <summary>
            /// Curves and durations for the slide and scale animations, plus two text speeds, one
            /// for normal and one for hurried display.
            /// </summary>
            public AnimationCurve Curve_SlideIn;
            public AnimationCurve Curve_SlideOut;
            public AnimationCurve Curve_ScaleIn;
            public AnimationCurve Curve_ScaleOut;
            public float Time_SlideIn;
            public float Time_SlideOut;
            public float Time_ScaleIn;
            public float Time_ScaleOut;
            public float Speed_NormalText;
            public float Speed_HurriedText;
        }

        //========================================================================
        [System.Serializable]
        public class ContextAndCurve
        {
            /// <summary>
            /// The key that GetCurve looks up.
            /// </summary>
            public string Context;
            public AnimationCurve Curve;
        }
    }
}
