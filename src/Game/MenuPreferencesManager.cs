/*
 * Keeps the world editor menu preferences: the mode and whether the mode and move menus are open.
 * Each property setter saves at once. The three values go to and come from a protobuf
 * MenuPreferencesManagerData message through the derived read and write hooks. Initialize turns on
 * every structure grabber category listed in the world editor tuning and opens the move menu by
 * default, setting the field directly so no save is triggered.
 */
using Google.Protobuf;
using RALREVAN;
using RALREVAN.WB;

namespace Game
{
    public class MenuPreferencesManager : RALREVAN.WB.MenuPreferencesManager
    {
        #region DATA
        private WorldEditorModes m_eWorldEditor_Mode;
        private bool m_bWorldEditor_ModeMenuOpen;
        private bool m_bWorldEditor_MoveMenuOpen;

        /// <summary>
        /// Every assignment saves, even when the value does not change.
        /// </summary>
        public WorldEditorModes WorldEditor_Mode
        {
            get
            {
                return m_eWorldEditor_Mode;
            }
            set
            {
                m_eWorldEditor_Mode = value;
                Save();
            }
        }

        public bool WorldEditor_ModeMenuOpen
        {
            get
            {
                return m_bWorldEditor_ModeMenuOpen;
            }
            set
            {
                m_bWorldEditor_ModeMenuOpen = value;
                Save();
            }
        }

        public bool WorldEditor_MoveMenuOpen
        {
            get
            {
                return m_bWorldEditor_MoveMenuOpen;
            }
            set
            {
                m_bWorldEditor_MoveMenuOpen = value;
                Save();
            }
        }
        #endregion

        #region CONFIGURATION
        public override void Initialize()
        {
            base.Initialize();

            foreach (int iPermission in JSONData.Get.Tuning_WB.WorldEditor.StructureGrabberCategories)
            {
                SetStructureGrabberState(iPermission, true);
            }
            // The field is set directly rather than through the property, so this default does not
            // call Save.
            m_bWorldEditor_MoveMenuOpen = true;
        }
        #endregion

        #region SAVE / LOAD
        protected override IMessage WriteDerivedData(int iMode)
        {
            var pSaveData = new MenuPreferencesManagerData();
            // The enum is stored as its int value, and ReadDerivedData casts it back.
            pSaveData.WorldEditorMode = (int)m_eWorldEditor_Mode;
            pSaveData.WorldEditorModeMenuOpen = m_bWorldEditor_ModeMenuOpen;
            pSaveData.WorldEditorMoveMenuOpen = m_bWorldEditor_MoveMenuOpen;

            return pSaveData;
        }

        protected override void ReadDerivedData(int iMode, Google.Protobuf.ByteString pBytes)
        {
            var pSaveData = new MenuPreferencesManagerData();
            // Merged into a new message, so fields absent from the bytes keep protobuf defaults (0
            // and false).
            pSaveData.MergeFrom(pBytes);

            // An int with no matching WorldEditorModes member is still cast and kept as that
            // number.
            m_eWorldEditor_Mode = (WorldEditorModes)pSaveData.WorldEditorMode;
            m_bWorldEditor_ModeMenuOpen = pSaveData.WorldEditorModeMenuOpen;
            m_bWorldEditor_MoveMenuOpen = pSaveData.WorldEditorMoveMenuOpen;
        }
        #endregion

        #region SINGLETON
        private static MenuPreferencesManager s_instance;
        public MenuPreferencesManager()
        {
            s_instance = this;
        }

        public static MenuPreferencesManager Get
        {
            get
            {
                return s_instance;
            }
        }

        ~MenuPreferencesManager()
        {
            // Clears the static only if it still points at this instance.
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }
        #endregion
    }
}
