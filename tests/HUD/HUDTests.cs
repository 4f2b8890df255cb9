using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests.HUD
{
    /// <summary>
    /// The HUD's buttons pressed in the start program, as the player presses them: a process of its
    /// own with typed lines, the server stand-in in this process on a free port.
    /// </summary>
    public class HUDTests : IDisposable
    {
        private const string c_strHUD = "TK2D/Parent Object/HUD/Scale Parent/Position Offset Parent/Position Parent/";
        private const string c_strStore = "TK2D/Parent Object/Menu Resource Store/Scale Parent/Position Offset Parent/Position Parent/";
        private const string c_strInventory = "TK2D/Parent Object/Menu CardInventory/Scale Parent/Position Offset Parent/Position Parent/";

        private readonly string m_strFolder = Path.Combine(Path.GetTempPath(), "HUDTests_" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            Directory.Delete(m_strFolder, true);
        }

        [Fact]
        public void TheCurrencyButtonsOpenTheirStoresAndTheInventoryButtonOpensAndClosesTheCardInventory()
        {
            string[] ary_strItems = RunStart(
                "press SC Parent/Button Asset_Normal",
                "press Menu Resource Store/Scale Parent/Position Offset Parent/Position Parent/Button Asset_Normal",
                "press HC Parent/Button Asset_Normal",
                "press Menu Resource Store/Scale Parent/Position Offset Parent/Position Parent/Button Asset_Normal",
                "press Button Asset_Button_CardInventory_Normal",
                "press Button Asset_Button_CardInventory_Normal");

            Assert.Matches("> [0-9]+ " + c_strHUD + "SC Parent/Button Asset_Normal\n", ary_strItems[0]);
            // The soft currency's store, with its close button; no product is listed, since the
            // billing stand-in knows none.
            Assert.Matches("> [0-9]+ " + c_strStore + "Button Asset_Normal\n", ary_strItems[1]);
            Assert.DoesNotMatch("> [0-9]+ TK2D/Parent Object/Menu Resource Store/", ary_strItems[2]);
            Assert.Matches("> [0-9]+ " + c_strStore + "Button Asset_Normal\n", ary_strItems[3]);
            Assert.DoesNotMatch("> [0-9]+ TK2D/Parent Object/Menu Resource Store/", ary_strItems[4]);
            Assert.Matches("> [0-9]+ " + c_strInventory + "SlicedButton Asset_Button_Tab_Rent_Normal\n", ary_strItems[5]);
            Assert.Matches("> [0-9]+ " + c_strInventory + "SlicedButton Asset_Button_Tab_Decorations_Normal\n", ary_strItems[5]);
            Assert.Matches("> [0-9]+ " + c_strInventory + "Button Asset_Button_Filter_Rent_0_Normal\n", ary_strItems[5]);
            // The same button closes it again.
            Assert.DoesNotMatch("> [0-9]+ TK2D/Parent Object/Menu CardInventory/", ary_strItems[6]);
        }

        // Starts the program to the HUD, then presses each line's item and lists the items after
        // it; returns the listings: [0] the HUD's, then one per press. The log holds no exception.
        private string[] RunStart(params string[] ary_strPresses)
        {
            List<string> lst_strLines = new List<string> { "frames 300", "press TouchBlocker", "frames 60", "items" };
            foreach (string strPress in ary_strPresses)
                lst_strLines.AddRange(new[] { strPress, "frames 10", "items" });
            lst_strLines.Add("quit");
            string strOutput = Tests.Start.StartTests.RunStart(m_strFolder, lst_strLines.ToArray());
            Assert.DoesNotContain("Exception", strOutput);
            Assert.DoesNotContain("Error:", strOutput);
            return Listings(strOutput, ary_strPresses.Length + 1);
        }

        // The program's output after the start: the items listed after each press, cut at the
        // echo of the next press.
        private static string[] Listings(string strOutput, int iCount)
        {
            int iStart = strOutput.IndexOf("> press TK2D/Parent Object/TouchBlocker\n", StringComparison.Ordinal);
            Assert.True(iStart >= 0, strOutput);
            string[] ary_strParts = Regex.Split(strOutput.Substring(iStart).Replace("> press TK2D/Parent Object/TouchBlocker\n", ""), "(?<=\n)(?=> press )");
            Assert.True(ary_strParts.Length == iCount, strOutput);
            return ary_strParts;
        }
    }
}
