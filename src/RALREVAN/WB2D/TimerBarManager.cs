/*
 * Registers itself as the shared instance when constructed and has no behaviour beyond what
 * GameComponent gives it.
 */
using System.IO; // filesizes
using System.IO.Compression;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;
using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.Util;
using RALREVAN.WB;

#region TimerBarManager

namespace RALREVAN.WB2D
{
    //--------------------------------------------------------
    public class TimerBarManager : GameComponent
    {
        private static TimerBarManager s_instance;
        public static TimerBarManager Get { get { return s_instance; } }
        public TimerBarManager() { s_instance = this; }
        ~TimerBarManager() { if (ReferenceEquals(s_instance, this)) s_instance = null; }
        //--------------------------------------------------------

    }
}
#endregion
