/*
 * Keeps named tutorial condition flags in a dictionary and exposes the latest constructed manager
 * as a static singleton. Subclasses can override finishing and condition checks.
 */
using System.Collections.Generic;

namespace RALREVAN
{
    public class TutorialManager : GameComponent
    {
        public virtual void SetTutorialCondition(string strConditionContext, bool bValue)
        {
            // Setting a condition again overwrites its earlier value.
            m_dct_strTutorialConditionContext_to_bValue[strConditionContext] = bValue;
        }

        public virtual bool IsTutorialFinished()
        {
            // The base manager never reports the tutorial as finished; subclasses override this.
            return false;
        }

        protected virtual bool CheckIfTutorialConditionIsTrue(string strContext, bool bTrueIfTutorialFinished)
        {
            // A condition counts as true if its stored flag is set, or if the caller accepts a
            // finished tutorial and the singleton instance, not necessarily this one, reports it
            // finished.
            return m_dct_strTutorialConditionContext_to_bValue.TryGetValueOrReturnDefault(strContext) || (bTrueIfTutorialFinished && Get.IsTutorialFinished());
        }

        public TutorialManager()
        {
            s_instance = this;
        }

        ~TutorialManager()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        public static TutorialManager Get
        {
            get
            {
                return s_instance;
            }
        }

        private static TutorialManager s_instance;

        protected Dictionary<string, bool> m_dct_strTutorialConditionContext_to_bValue = new Dictionary<string, bool>();
    }
}
