/*
 * Maps each string key under Languages to three text keys for a low-memory popup: title, message
 * and accept button.
 */
using System.Collections.Generic;
using RALREVAN;
using RALREVAN.Util;

namespace Game {
    public class JSON_Startup_Game : JSON_Base {
        public Dictionary<string, JSON_LowMemoryPopupStrings> Languages;

        public class JSON_LowMemoryPopupStrings : JSON_Base {
            public string TextKey_Title;
            public string TextKey_Message;
            public string TextKey_ButtonAccept;
        }
    }
}
