/*
 * VFX manager for the 2D world. It gives the base class a scale for the "World" auto-scale context
 * and picks an art scale folder from the configured world scale factor.
 */
using System.IO; // filesizes
using System.IO.Compression;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;
using RALREVAN;
using RALREVAN.TK2D;
using RALREVAN.Util;
using RALREVAN.WB;

#region VFXManager

namespace RALREVAN.WB2D
{
    //--------------------------------------------------------
    public class VFXManager : RALREVAN.VFXManager
    {
        public class AutoScaleContext
        {
            public const string World = "World";
        }
        //--------------------------------------------------------
        protected override float GetAutoScale(string strAutoScaleContext)
        {
            // Only the "World" context follows the current world zoom; any other context string,
            // including an unknown one, gets a neutral scale of 1.
            switch (strAutoScaleContext)
            {
                case AutoScaleContext.World:
                    return WorldView.Get.GetWorldScale();
            }

            return 1.0f;
        }
        //--------------------------------------------------------
        protected override string GetArtScaleFolder(string strVFXContext)
        {
            Vector2 v2WorldScaleFactor = JSONData.Get.ScreenPositions_WB.WorldScaleFactor.V2;
            // The cast truncates, so 2.9 selects "2x". Any value that truncates to something other
            // than 2 or 4 returns null, and the VFX context argument is not consulted.
            switch ((int)v2WorldScaleFactor.x)
            {
                case 2:
                    return "2x";
                case 4:
                    return "4x";
            }
            return null;
        }
    }
}

#endregion
