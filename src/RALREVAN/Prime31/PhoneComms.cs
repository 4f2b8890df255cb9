/*
 * Email and text messaging entry points. CanEmail and CanText both report false. Send_Email and
 * Send_Text are coroutines that write a result into their Info argument and finish on their first
 * step: Unavailable for email and Aborted for text.
 */
using System.Collections;

namespace RALREVAN.Prime31
{
    public static class PhoneComms
    {
        public enum UserChoice { Sent, Aborted, Saved, Unavailable }
        /// <summary>
        /// String forms of the choices; Aborted corresponds to "Cancelled".
        /// </summary>
        private const string Sent = "Sent", Aborted = "Cancelled", Saved = "Saved";

        public class EmailInfo
        {
            public string To, Subject, Body;
            public bool BodyIsHtml;
            public UserChoice UserChoice;
        }

        public static bool CanEmail
        {
            get { return false; }
        }

        /// <summary>
        /// UserChoice is written before the coroutine ends, so callers can read it once the
        /// coroutine completes.
        /// </summary>
        public static IEnumerator Send_Email(EmailInfo Info)
        {
            Info.UserChoice = UserChoice.Unavailable;
            yield break;
        }

        public class TextInfo
        {
            public string Body;
            public UserChoice UserChoice;
        }
        private class WaitForCallbackEtcText : WaitForCallback
        {
            public string CallbackResult;
            /// <summary>
            /// Storing the text before MarkFinished means anything waiting on this object sees the
            /// result as soon as it is marked finished.
            /// </summary>
            public void Callback(string Text)
            {
                CallbackResult = Text;
                MarkFinished();
            }
        }

        public static bool CanText
        {
            get { return false; }
        }

        public static IEnumerator Send_Text(TextInfo Info)
        {
            Info.UserChoice = UserChoice.Aborted;
            yield break;
        }
    }
}
