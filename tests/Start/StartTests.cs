extern alias GameServer;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace Tests.Start
{
    /// <summary>
    /// The start program as the player runs it: a process of its own, in a folder of its own, with
    /// typed lines; the server stand-in listens in this process on a free port.
    /// </summary>
    public class StartTests : IDisposable
    {
        private readonly string m_strFolder = Path.Combine(Path.GetTempPath(), "StartTests_" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            Directory.Delete(m_strFolder, true);
        }

        private const string c_strHUD = "TK2D/Parent Object/HUD/Scale Parent/Position Offset Parent/Position Parent/";
        private const string c_strStore = "TK2D/Parent Object/Menu Resource Store/Scale Parent/Position Offset Parent/Position Parent/";
        private const string c_strInventory = "TK2D/Parent Object/Menu CardInventory/Scale Parent/Position Offset Parent/Position Parent/";
        private const string c_strMainMenu = "TK2D/Parent Object/Main Menu/Scale Parent/Position Offset Parent/Position Parent/";

        [Fact]
        public void TheWorldStartsToTheHUDWhoseButtonsOpenTheStoresTheCardInventoryAndTheMainMenuWithItsSettings()
        {
            string[] ary_strItems = RunStartAndPress(
                "press SC Parent/Button Asset_Normal",
                "press Menu Resource Store/Scale Parent/Position Offset Parent/Position Parent/Button Asset_Normal",
                "press HC Parent/Button Asset_Normal",
                "press Menu Resource Store/Scale Parent/Position Offset Parent/Position Parent/Button Asset_Normal",
                "press Button Asset_Button_CardInventory_Normal",
                "press Button Asset_Button_CardInventory_Normal",
                "press Button Asset_Button_MainMenu_Normal",
                "press SlicedButton Asset_Button_Settings_Normal");

            foreach (string strButton in new[] { "SC Parent/Button Asset_Normal", "HC Parent/Button Asset_Normal", "Button Asset_Button_CardInventory_Normal", "Button Asset_Button_MainMenu_Normal" })
                Assert.Matches("> [0-9]+ " + c_strHUD + strButton + "\n", ary_strItems[0]);
            // Each currency's store, with its close button.
            Assert.Matches("> [0-9]+ " + c_strStore + "Button Asset_Normal\n", ary_strItems[1]);
            Assert.DoesNotMatch("> [0-9]+ TK2D/Parent Object/Menu Resource Store/", ary_strItems[2]);
            Assert.Matches("> [0-9]+ " + c_strStore + "Button Asset_Normal\n", ary_strItems[3]);
            Assert.DoesNotMatch("> [0-9]+ TK2D/Parent Object/Menu Resource Store/", ary_strItems[4]);
            // The card inventory's tabs and filter; the same button closes it again.
            Assert.Matches("> [0-9]+ " + c_strInventory + "SlicedButton Asset_Button_Tab_Rent_Normal\n", ary_strItems[5]);
            Assert.Matches("> [0-9]+ " + c_strInventory + "SlicedButton Asset_Button_Tab_Decorations_Normal\n", ary_strItems[5]);
            Assert.Matches("> [0-9]+ " + c_strInventory + "Button Asset_Button_Filter_Rent_0_Normal\n", ary_strItems[5]);
            Assert.DoesNotMatch("> [0-9]+ TK2D/Parent Object/Menu CardInventory/", ary_strItems[6]);
            // The main menu, whose settings button opens the settings in its place.
            foreach (string strButton in new[] { "Social", "WorldEditor", "Settings" })
                Assert.Matches("> [0-9]+ " + c_strMainMenu + "SlicedButton Asset_Button_" + strButton + "_Normal\n", ary_strItems[7]);
            Assert.Matches("> [0-9]+ TK2D/Parent Object/Menu Settings/", ary_strItems[8]);
            Assert.DoesNotMatch("> [0-9]+ TK2D/Parent Object/Main Menu/", ary_strItems[8]);
        }

        // Job: a new player skips the tutorial (a tap at the HUD's level bar under the start's
        // touch blocker, before and just after the splash's tap to continue, opens nothing; a tap
        // on the intro's scenes, or at the level bar under them, opens nothing and doesn't begin
        // its tour; once the start has finished, a tap on the right of the screen begins it, the
        // skip button ends it), taps the level bar, now uncovered, for the town's info, and
        // quits; a second start on the same folder reaches the HUD, its view on an unrestored
        // landmark, whose restore menu a tap on the screen's centre opens; a third start, within
        // the focus's cooldown, opens on the default view, where no landmark stands. No exception
        // in any.
        [Fact]
        public void AReturningPlayerWhoSkippedTheTutorialStartsToTheHUDOnAnUnrestoredLandmark()
        {
            // The HUD's level bar, which opens the town's info, takes a touch at 60 712, beside
            // the corner (0 to 16) of its unseen Debug button, which lies over everything.
            const string c_strLevelBar = "tap 60 712";
            string strFirst = RunStart(m_strFolder, "frames 300", c_strLevelBar, "frames 5", "press TouchBlocker", "frames 2", c_strLevelBar, "frames 56",
                "tap 224 344", "frames 10", c_strLevelBar, "frames 5", "items",
                "frames 600", "tap 1000 200", "frames 10", "press TK2D/Parent Object/SlicedButton Asset_Normal", "frames 150",
                c_strLevelBar, "frames 10", "items", "quit");
            string strIntro = Regex.Match(strFirst, "> tap 60 712 .*?(?=> tap 1000 200 )", RegexOptions.Singleline).Value;
            string[] ary_strLater = { "frames 300", "press TouchBlocker", "frames 60", "items", "tap 640 360", "frames 30", "items", "quit" };
            string strSecond = RunProgram(m_strFolder, Path.Combine(m_strFolder, "PersistentData"), ary_strLater);
            string strThird = RunProgram(m_strFolder, Path.Combine(m_strFolder, "PersistentData"), ary_strLater);

            Assert.Contains("> press TK2D/Parent Object/SlicedButton Asset_Normal\n", strFirst);
            Assert.Contains("/Cinematic Orthographic/", strIntro);
            Assert.DoesNotMatch("> [0-9]+ TK2D/Parent Object/(Main Menu|Debug Menu|Menu |View |Director )", strIntro);
            Assert.Matches("> [0-9]+ TK2D/Parent Object/View Visitor/", strFirst.Substring(strFirst.LastIndexOf("> " + c_strLevelBar + " ", StringComparison.Ordinal)));
            Assert.Matches("> [0-9]+ " + c_strHUD + "Button Asset_Button_MainMenu_Normal\n", strSecond);
            Assert.DoesNotContain("Director User Input Waiting", strSecond);
            Assert.Matches("> [0-9]+ TK2D/Parent Object/Menu Feature Tease/.*/Button Asset_ButtonUnlock\n", strSecond);
            Assert.DoesNotContain("Menu Feature Tease", strThird);
            foreach (string strOutput in new[] { strFirst, strSecond, strThird })
            {
                Assert.DoesNotContain("Exception", strOutput);
                Assert.DoesNotContain("Error:", strOutput);
            }
        }

        // Starts the program to the HUD, then presses each line's item and lists the items after
        // it; returns the listings: [0] the HUD's, then one a press. The log holds no exception.
        private string[] RunStartAndPress(params string[] ary_strPresses)
        {
            List<string> lst_strLines = new List<string> { "frames 300", "press TouchBlocker", "frames 60", "items" };
            foreach (string strPress in ary_strPresses)
                lst_strLines.AddRange(new[] { strPress, "frames 30", "items" });
            lst_strLines.Add("quit");
            string strOutput = RunStart(m_strFolder, lst_strLines.ToArray());
            Assert.DoesNotContain("Exception", strOutput);
            Assert.DoesNotContain("Error:", strOutput);
            // The items listed after each press, cut at the echo of the next press.
            int iStart = strOutput.IndexOf("> press TK2D/Parent Object/TouchBlocker\n", StringComparison.Ordinal);
            Assert.True(iStart >= 0, strOutput);
            string[] ary_strListings = Regex.Split(strOutput.Substring(iStart).Replace("> press TK2D/Parent Object/TouchBlocker\n", ""), "(?<=\n)(?=> press )");
            Assert.True(ary_strListings.Length == ary_strPresses.Length + 1, strOutput);
            return ary_strListings;
        }

        // Runs the program in the folder, on a copy of the game's data pointed at a server of its
        // own, with the typed lines; returns what the program wrote.
        internal static string RunStart(string strFolder, params string[] ary_strLines)
        {
            int iPort = GameServer::GameServer.Program.Start(0);
            CopyResources(strFolder, iPort);
            return RunProgram(strFolder, Path.Combine(strFolder, "PersistentData"), ary_strLines);
        }

        // Runs the program in the folder that holds its copy of the game's data, keeping its saves
        // in the data folder, with the typed lines; returns what the program wrote.
        internal static string RunProgram(string strFolder, string strDataFolder, params string[] ary_strLines)
        {
            ProcessStartInfo pStart = new ProcessStartInfo("dotnet")
            {
                WorkingDirectory = strFolder,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            pStart.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Host.dll"));
            pStart.ArgumentList.Add("--data");
            pStart.ArgumentList.Add(strDataFolder);

            StringBuilder pOutput = new StringBuilder();
            using (Process pProcess = new Process { StartInfo = pStart })
            {
                pProcess.OutputDataReceived += (pSender, pLine) => { lock (pOutput) { pOutput.Append(pLine.Data).Append('\n'); } };
                pProcess.ErrorDataReceived += (pSender, pLine) => { lock (pOutput) { pOutput.Append(pLine.Data).Append('\n'); } };
                pProcess.Start();
                pProcess.BeginOutputReadLine();
                pProcess.BeginErrorReadLine();
                foreach (string strLine in ary_strLines)
                    pProcess.StandardInput.WriteLine(strLine);
                pProcess.StandardInput.Close();
                if (!pProcess.WaitForExit(90000))
                    pProcess.Kill(true);
                pProcess.WaitForExit();
                lock (pOutput)
                {
                    Assert.True(pProcess.ExitCode == 0, pOutput.ToString());
                    return pOutput.ToString();
                }
            }
        }

        // The program reads the resources beside its working folder: a copy whose tuning names
        // the server's port.
        internal static void CopyResources(string strFolder, int iPort)
        {
            string strResources = Path.Combine(strFolder, "src", "Resources");
            foreach (string strFile in Directory.GetFiles(HostLoop.ResourcesRoot, "*", SearchOption.AllDirectories))
            {
                string strCopy = Path.Combine(strResources, Path.GetRelativePath(HostLoop.ResourcesRoot, strFile));
                Directory.CreateDirectory(Path.GetDirectoryName(strCopy));
                File.Copy(strFile, strCopy, true);
            }
            string strTuning = Path.Combine(strResources, "InputFiles", "JSON", "Base", "Tuning", "Tuning_Packaged_Standard_001.txt");
            File.WriteAllText(strTuning, Regex.Replace(File.ReadAllText(strTuning), "\"ApiPort\": [0-9]+", "\"ApiPort\": " + iPort));
        }
    }
}
