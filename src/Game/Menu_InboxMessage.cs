/*
 * Extends the base inbox message menu to log tutorial analytics steps on opening and on claim.
 * Each time, it looks up the message context in a tuning map, and if the entry has the matching
 * event name it converts that name to a TutorialStep and logs it. A static field declared with new
 * tracks the latest instance.
 */
using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.WB;

namespace Game
{
    public class Menu_InboxMessage : RALREVAN.WB.Menu_InboxMessage
    {
        public Menu_InboxMessage()
        {
            s_instance = this;
        }

        ~Menu_InboxMessage()
        {
            if (ReferenceEquals(s_instance, this))
            {
                s_instance = null;
            }
        }

        public new static Menu_InboxMessage Get
        {
            get
            {
                return s_instance;
            }
        }

        public override void Create(SocialMessage pMessage)
        {
            base.Create(pMessage);

            // A context with no entry yields the default (null), so a message outside the map logs
            // nothing.
            JSON_Tuning_Game.JSON_TutorialAnalyticEventsForAutomatedMessage pAnalyticMap = JSONData.Get.Tuning_Game.TutorialAnalyticEventsForAutomatedMessages.TryGetValueOrReturnDefault(pMessage.GetMessageData().MessageContext);

            if (pAnalyticMap != null && pAnalyticMap.EventOnOpen != null)
            {
                TutorialManager.Get.LogTutorialStep(pAnalyticMap.EventOnOpen.ToEnum<TutorialStep>(), false);
            }
        }

        protected override void OnClick_Claim(tk2dUIItem pItem)
        {
            // The base claim handling runs first, and the message context is read afterwards from
            // Message.
            base.OnClick_Claim(pItem);

            JSON_Tuning_Game.JSON_TutorialAnalyticEventsForAutomatedMessage pAnalyticMap = JSONData.Get.Tuning_Game.TutorialAnalyticEventsForAutomatedMessages.TryGetValueOrReturnDefault(Message.GetMessageData().MessageContext);

            if (pAnalyticMap != null && pAnalyticMap.EventOnClaim != null)
            {
                TutorialManager.Get.LogTutorialStep(pAnalyticMap.EventOnClaim.ToEnum<TutorialStep>(), false);
            }
        }

        static new Menu_InboxMessage s_instance = null;
    }
}
