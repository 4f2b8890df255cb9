using Prime31;
using UnityEngine;

namespace RALREVAN.TK2D
{
    /// <summary>
    /// Owns the stack of open menus and handles the back key: it closes the top menu, or with no
    /// menu open shows the quit prompt. The singleton is set by the constructor, so the newest
    /// instance wins.
    /// </summary>
    public class MenuManager : GameComponent
    {
        /// <summary>
        /// Singleton.
        /// </summary>
        private static MenuManager s_instance;

        /// <summary>
        /// Current top menu.
        /// </summary>
        private Menu_Base m_pTopMenu;

        /// <summary>
        /// List of menus.
        /// </summary>
        private System.Collections.Generic.List<Menu_Base> m_lst_pMenus = new System.Collections.Generic.List<Menu_Base>();

        public MenuManager()
        {
            s_instance = this;
        }

        /// <summary>
        /// Singleton instance.
        /// </summary>
        public static MenuManager Get
        {
            get { return s_instance; }
        }

        /// <summary>
        /// Clears the singleton from the finalizer, which runs at an unpredictable time. An older
        /// instance collected after a newer one was built leaves Get to the newer one.
        /// </summary>
        ~MenuManager()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        //*****************************************************************************
        /// <summary>
        /// Top menu.
        /// </summary>
        //*****************************************************************************
        public Menu_Base TopMenu
        {
            get { return m_pTopMenu; }
        }

        //*****************************************************************************
        /// <summary>
        /// Initializes this instance.
        /// </summary>
        //*****************************************************************************
        public virtual void Initialize()
        {
        }

        //*****************************************************************************
        /// <summary>
        /// Update.
        /// </summary>
        //*****************************************************************************
        public override void Update(float fDeltaTime)
        {
            base.Update(fDeltaTime);

            // Only one back press is handled per frame: either the top menu closes or the quit
            // prompt shows, never both.
            if (RALREVAN.Util.Input.GetKeyDown(KeyCode.Escape))
            {
                if (m_pTopMenu != null)
                {
                    // Passes null as the click source, so OnClick_Close must accept a null
                    // argument.
                    m_pTopMenu.OnClick_Close(null);
                }
                else
                {
                    JSON_Tuning_Base.JSON_PromptForQuit pQuitSpec = RALREVAN.JSONData.Get.Tuning_Base.PromptForQuit;
                    // Subscribes just before showing the alert, and the handler unsubscribes
                    // itself. Each back press with no menu open adds another subscription, so two
                    // presses before an answer make the handler run twice.
                    EtceteraAndroidManager.alertButtonClickedEvent += OnClick_PromptForQuitButton;
                    EtceteraAndroid.showAlert
                    (
                        pQuitSpec.TextKey_Quit_Title.LocalizeKey(),
                        pQuitSpec.TextKey_Quit_Message.LocalizeKey(),
                        pQuitSpec.TextKey_Quit_QuitButton.LocalizeKey(),
                        pQuitSpec.TextKey_Quit_ResumeButton.LocalizeKey()
                    );
                }
            }
        }

        //*****************************************************************************
        /// <summary>
        /// Registers the top menu.
        /// </summary>
        /// <param name="pMenu">P menu.</param>
        //*****************************************************************************
        public void RegisterTopMenu(Menu_Base pMenu)
        {
            // The menu registered last becomes the top menu. Registering a menu twice puts two
            // entries in the list, and one RemoveMenu call removes only the first of them.
            m_pTopMenu = pMenu;
            m_lst_pMenus.Add(pMenu);
        }

        //*****************************************************************************
        /// <summary>
        /// Removes the menu.
        /// </summary>
        /// <param name="pMenu">P menu.</param>
        //*****************************************************************************
        public void RemoveMenu(Menu_Base pMenu)
        {
            // Removes only the first match, and removing a menu not in the list changes nothing.
            // The top menu is then recomputed from the list either way.
            m_lst_pMenus.Remove(pMenu);

            int iMenuCount = m_lst_pMenus.Count;
            // The top menu is always the last list entry, or null when the list is empty. For
            // example, with menus [A, B, C], removing B leaves C on top, and removing C makes B
            // the top.
            m_pTopMenu = iMenuCount <= 0 ? null : m_lst_pMenus[iMenuCount - 1];
        }

        //*****************************************************************************
        /// <summary>
        /// Handles a button press on the quit prompt.
        /// </summary>
        /// <param name="strButton">The pressed button's text.</param>
        //*****************************************************************************
        private void OnClick_PromptForQuitButton(string strButton)
        {
            // Unsubscribes first so that the shared alert event stops calling this manager once
            // the prompt is answered.
            EtceteraAndroidManager.alertButtonClickedEvent -= OnClick_PromptForQuitButton;

            JSON_Tuning_Base.JSON_PromptForQuit pQuitSpec = RALREVAN.JSONData.Get.Tuning_Base.PromptForQuit;
            // The alert reports the text of the pressed button, so the choice is found by matching
            // the localized Quit label. If the Quit and Resume labels localize to the same text,
            // pressing either one quits.
            if (strButton == pQuitSpec.TextKey_Quit_QuitButton.LocalizeKey())
            {
                RALREVANEngine.Get.StartCoroutine(TrackCoroutine(SaveAndShutdown(), string.Empty));
            }
        }

        //*****************************************************************************
        /// <summary>
        /// Saves and shutdowns the game.
        /// </summary>
        /// <returns>The and shutdown.</returns>
        //*****************************************************************************
        private System.Collections.IEnumerator SaveAndShutdown()
        {
            // Waits for the save response before quitting, so the saved progress is not lost when
            // the application exits.
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(GameSaver.Get.ForceImmediateSave(GameSaver.YieldType.WaitForSaveResponse), string.Empty));
            Application.Quit();
        }
    }
}
