/*
 * A 2D tool manager that adds only a shared instance of this type; Get is declared new, so it
 * hides the base Get only when accessed through this class.
 */
using System.IO; // filesizes
using System.IO.Compression;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;
using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.Util;
using RALREVAN.WB;

#region ToolManager

namespace RALREVAN.WB2D
{
    //--------------------------------------------------------
    public class ToolManager : RALREVAN.WB.ToolManager
    {
        private static ToolManager s_instance;
        public static new ToolManager Get { get { return s_instance; } }
        public ToolManager() { s_instance = this; }
        ~ToolManager() { if (ReferenceEquals(s_instance, this)) s_instance = null; }
        //--------------------------------------------------------
    }
}

#endregion
