/*
 * Keeps world-editor menu choices: the selected road type, the selected surface type, and an
 * on/off structure-grabber state per category. Each setter and SetStructureGrabberState requests a
 * Misc save at once. The restore-code pair stores these values in a
 * MenuPreferencesManager_WorldBuilderData message. WriteDerivedData and ReadDerivedData let a
 * subclass nest its own message as bytes.
 */
using System.Collections.Generic;

using Google.Protobuf;

using RALREVAN.Util;

namespace RALREVAN.WB
{
    public class MenuPreferencesManager : GameComponent
    {
        public MenuPreferencesManager()
        {
            s_instance = this;
        }

        static MenuPreferencesManager()
        {
        }

        //-----------------------------------------------------------------------------
        public static RALREVAN.WB.MenuPreferencesManager Get
        {
            get
            {
                return s_instance;
            }
        }

        ~MenuPreferencesManager()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        public int WorldEditor_SelectedRoadType
        {
            get { return m_iWorldEditor_SelectedRoadType; }
            // Setting the property always requests a save, even when the value is unchanged.
            set { m_iWorldEditor_SelectedRoadType = value; Save(); }
        }

        public int WorldEditor_SelectedSurfaceType
        {
            get { return m_iWorldEditor_SelectedSurfaceType; }
            set { m_iWorldEditor_SelectedSurfaceType = value; Save(); }
        }

        //-----------------------------------------------------------================================================
        virtual public void Initialize()
        {
        }

        public void WriteToRestoreCode(IMessage pMessage, int iMode)
        {
            // Lean mode writes nothing. Otherwise pMessage must be a MiscContextData, because the
            // cast result is used without a check.
            if (iMode == (int)RestoreCodeMode.Lean)
                return;

            MiscContextData pMiscData = pMessage as MiscContextData;

            MenuPreferencesManager_WorldBuilderData pData = new MenuPreferencesManager_WorldBuilderData();
            pData.SelectedRoadType = m_iWorldEditor_SelectedRoadType;
            pData.SelectedSurfaceType = m_iWorldEditor_SelectedSurfaceType;
            
            // Grabber states are written as parallel lists, KeyCategory and ValueGrabberState,
            // which are matched again by index on read.
            foreach (KeyValuePair<int, bool> kvp in m_dct_WorldEditor_StructureGrabberState)
            {
                pData.KeyCategory.Add(kvp.Key);
                pData.ValueGrabberState.Add(kvp.Value);
            }

            IMessage pDerivedData = WriteDerivedData(iMode);
            // A null from WriteDerivedData leaves DerivedData unset.
            if (pDerivedData != null)
            {
                pData.DerivedData = pDerivedData.ToByteString();
            }

            pMiscData.MenuPreferencesManagerData = pData.ToByteString();
        }

        public void ReadFromRestoreCode(IMessage pMessage, int iMode)
        {
            if (iMode == (int)RestoreCodeMode.Lean)
                return;

            MiscContextData pMiscData = pMessage as MiscContextData;

            MenuPreferencesManager_WorldBuilderData pData = new MenuPreferencesManager_WorldBuilderData();
            pData.MergeFrom(pMiscData.MenuPreferencesManagerData);

            m_iWorldEditor_SelectedRoadType = pData.SelectedRoadType;
            m_iWorldEditor_SelectedSurfaceType = pData.SelectedSurfaceType;

            // Loaded states overwrite or add entries; categories absent from the data keep their
            // current state, because the dictionary is not cleared. ValueGrabberState needs at
            // least as many items as KeyCategory.
            for( int iData = 0; iData < pData.KeyCategory.Count; ++iData )
            {
                int iCategory = pData.KeyCategory[iData];
                bool bGrabberState = pData.ValueGrabberState[iData];

                m_dct_WorldEditor_StructureGrabberState.TryGetValueOrInsertAndReturnNew(iCategory);
                m_dct_WorldEditor_StructureGrabberState[iCategory] = bGrabberState;
            }

            // Called even when no derived data was written, so overrides must cope with an unset
            // field.
            ReadDerivedData(iMode, pData.DerivedData);
        }

        //-----------------------------------------------------------------------------
        public void SetStructureGrabberState(int iCategory, bool bState)
        {
            // Every change requests a save, so toggling a category persists immediately.
            m_dct_WorldEditor_StructureGrabberState.TryGetValueOrInsertAndReturnNew(iCategory);
            m_dct_WorldEditor_StructureGrabberState[iCategory] = bState;
            Save();
        }

        public bool GetStructureGrabberState(int iCategory)
        {

            return m_dct_WorldEditor_StructureGrabberState.TryGetValueOrReturnDefault(iCategory);
        }

        //-----------------------------------------------------------------------------
        protected virtual void Save()
        {
            GameSaver.Get.RequestSave(SaveGameContexts_WB.Get.Misc);
        }

        /// <summary>
        /// The base writes no derived data; overrides return a message to nest into DerivedData.
        /// </summary>
        protected virtual IMessage WriteDerivedData(int iMode)
        {
            return null;
        }

        protected virtual void ReadDerivedData(int iMode, ByteString pBytes)
        {
        }

        //-----------------------------------------------------------------------------
        private int m_iWorldEditor_SelectedRoadType = 0;
        private int m_iWorldEditor_SelectedSurfaceType = 0;

        /// <summary>
        /// Maps each category id to its grabber on/off state, carried through the restore code.
        /// </summary>
        private Dictionary<int, bool> m_dct_WorldEditor_StructureGrabberState = new Dictionary<int, bool>(ValueComparers.s_IntCompare);

        private static RALREVAN.WB.MenuPreferencesManager s_instance = null;
    }
}
