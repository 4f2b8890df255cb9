/*
 * Holds named integer variables in a dictionary and reports each change through the event handler;
 * Get returns the most recently constructed instance.
 */
using System.Collections.Generic;

namespace RALREVAN
{
    public class GlobalVariableManager : GameComponent
    {
        #region Constructors

        public GlobalVariableManager()
            : base()
        {
            s_instance = this;
        }

        ~GlobalVariableManager()
        {
            if (s_instance == this)
            {
                s_instance = null;
            }
        }
        #endregion

        #region Accessors
        public static GlobalVariableManager Get
        {
            get { return s_instance; }
        }
        #endregion

        #region Public Functions
        /// <summary>
        /// Stores and notifies only when the value differs from what GetVariable reports, so a
        /// write equal to the value read for a missing name stores nothing and raises no event.
        /// </summary>
        public void SetVariable(string strVariable, int iValue)
        {
            int iExistingValue = GetVariable(strVariable);
            if (iExistingValue != iValue) 
            {
                m_dct_strVariable_to_iValue[strVariable] = iValue;
                EventHandler.Get.Notify_GlobalVariableChanged(strVariable);
            }
        }

        public int GetVariable(string strVariable)
        {
            return m_dct_strVariable_to_iValue.TryGetValueOrReturnDefault(strVariable);
        }
        #endregion


        #region Private data        
        private static GlobalVariableManager s_instance;

        private Dictionary<string, int> m_dct_strVariable_to_iValue = new Dictionary<string, int>();

        #endregion
    }


}
