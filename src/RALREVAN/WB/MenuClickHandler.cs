/*
 * Abstract singleton that turns menu clicks into tracked coroutines on the engine: visiting
 * another world, returning home and opening quest details. The protected Handle_ methods hold the
 * steps and are virtual, so derived handlers can replace them.
 */
using System.Collections;

namespace RALREVAN.WB
{
    public abstract class MenuClickHandler : GameComponent
    {
        public MenuClickHandler()
        {
            s_instance = this;
        }

        static MenuClickHandler()
        {
        }

        public static RALREVAN.WB.MenuClickHandler Get
        {
            get
            {
                return s_instance;
            }
        }

        ~MenuClickHandler()
        {
            if (ReferenceEquals(s_instance, this)) s_instance = null;
        }

        public IEnumerator Handle_Click_Quests_Entry(Quest pQuest)
        {
            // The tutorial-arrow context is set before the menu is created; the iterator ends
            // after its first step.
            TutorialArrowManager.Get.Notify_TutorialArrowContext("TapButton_Quests_QuestEntry");
            Menu_QuestDetails.Get.Create(pQuest);
            yield break;
        }

        //-----------------------------------------------------------------------------
        public void OnClick_Visit(RALREVAN.ServerCommunication.UserId? userID)
        {
            // Returns at once; the visit runs as a coroutine tracked through GameLogic.
            RALREVANEngine.Get.StartCoroutine(GameLogic.Get.TrackCoroutine(Handle_Click_Visit(userID),string.Empty));
        }

        public void OnClick_Visiting_Home()
        {
            RALREVANEngine.Get.StartCoroutine(GameLogic.Get.TrackCoroutine(Handle_Click_HUD_Visiting_Home(),string.Empty));
        }

        /// <summary>
        /// Runs the given coroutine and finishes when it finishes; derived types can override this
        /// to wrap it.
        /// </summary>
        public virtual IEnumerator Handle_ResolvedWorld(IEnumerator corFunctionToPerform)
        {
            yield return RALREVANEngine.Get.StartCoroutine(corFunctionToPerform);
        }

        public void Shutdown()
        {
            StopAllTrackedCoroutines();
        }

        protected virtual IEnumerator Handle_Click_Visit(RALREVAN.ServerCommunication.UserId? userID)
        {
            if(userID == null)
            {                                                                           //Tutorial hack.
                yield return RALREVANEngine.Get.StartCoroutine(GameLogic.Get.TrackCoroutine(GameLogic.Get.VisitWorldFromFile(1, JSONData.Get.NPCWorld_WB.FilePath, false),string.Empty));
            }
            else
            {
                // Passes false as the second argument, while the return-home path passes null and
                // true.
                yield return RALREVANEngine.Get.StartCoroutine(GameLogic.Get.TrackCoroutine(GameLogic.Get.VisitWorld(userID, false),string.Empty));
            }
        }

        protected virtual IEnumerator Handle_Click_HUD_Visiting_Home()
        {
            yield return RALREVANEngine.Get.StartCoroutine(GameLogic.Get.TrackCoroutine(GameLogic.Get.VisitWorld(null, true),string.Empty));
        }

        private static RALREVAN.WB.MenuClickHandler s_instance = null;
    }
}
