extern alias GameServer;
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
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
        private const string c_strMainMenu = "TK2D/Parent Object/Main Menu/Scale Parent/Position Offset Parent/Position Parent/";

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

            Assert.Contains("> " + c_strHUD + "SC Parent/Button Asset_Normal\n", ary_strItems[0]);
            // The soft currency's store, with its close button; no product is listed, since the
            // billing stand-in knows none.
            Assert.Contains("> " + c_strStore + "Button Asset_Normal\n", ary_strItems[1]);
            Assert.DoesNotContain("> TK2D/Parent Object/Menu Resource Store/", ary_strItems[2]);
            Assert.Contains("> " + c_strStore + "Button Asset_Normal\n", ary_strItems[3]);
            Assert.DoesNotContain("> TK2D/Parent Object/Menu Resource Store/", ary_strItems[4]);
            Assert.Contains("> " + c_strInventory + "SlicedButton Asset_Button_Tab_Rent_Normal\n", ary_strItems[5]);
            Assert.Contains("> " + c_strInventory + "SlicedButton Asset_Button_Tab_Decorations_Normal\n", ary_strItems[5]);
            Assert.Contains("> " + c_strInventory + "Button Asset_Button_Filter_Rent_0_Normal\n", ary_strItems[5]);
            // The same button closes it again.
            Assert.DoesNotContain("> TK2D/Parent Object/Menu CardInventory/", ary_strItems[6]);
        }

        [Fact]
        public void TheMainMenuShowsItsButtonsAndItsSettingsButtonOpensTheSettings()
        {
            string[] ary_strItems = RunStart(
                "press Button Asset_Button_MainMenu_Normal",
                "press SlicedButton Asset_Button_Settings_Normal");

            Assert.Contains("> " + c_strMainMenu + "SlicedButton Asset_Button_Social_Normal\n", ary_strItems[1]);
            Assert.Contains("> " + c_strMainMenu + "SlicedButton Asset_Button_WorldEditor_Normal\n", ary_strItems[1]);
            Assert.Contains("> " + c_strMainMenu + "SlicedButton Asset_Button_Settings_Normal\n", ary_strItems[1]);
            Assert.Contains("> TK2D/Parent Object/Menu Settings/", ary_strItems[2]);
            Assert.DoesNotContain("> TK2D/Parent Object/Main Menu/", ary_strItems[2]);
        }

        // Starts the program to the HUD, then presses each line's item and lists the items after
        // it; returns the listings: [0] the HUD's, then one per press. The log holds no exception.
        private string[] RunStart(params string[] ary_strPresses)
        {
            int iPort = GameServer::GameServer.Program.Start(0);
            string strResources = Path.Combine(m_strFolder, "src", "Resources");
            CopyFolder(FindResources(), strResources);
            foreach (string strTuning in Directory.GetFiles(Path.Combine(strResources, "InputFiles", "JSON", "Base", "Tuning")))
                File.WriteAllText(strTuning, Regex.Replace(File.ReadAllText(strTuning), "\"ApiPort\": *[0-9]+", "\"ApiPort\": " + iPort));

            ProcessStartInfo pStart = new ProcessStartInfo("dotnet")
            {
                WorkingDirectory = m_strFolder,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            pStart.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Host.dll"));
            pStart.ArgumentList.Add("--data");
            pStart.ArgumentList.Add(Path.Combine(m_strFolder, "PersistentData"));

            StringBuilder pOutput = new StringBuilder();
            using (Process pProcess = new Process { StartInfo = pStart })
            {
                pProcess.OutputDataReceived += (pSender, pLine) => { lock (pOutput) { pOutput.Append(pLine.Data).Append('\n'); } };
                pProcess.ErrorDataReceived += (pSender, pLine) => { lock (pOutput) { pOutput.Append(pLine.Data).Append('\n'); } };
                pProcess.Start();
                pProcess.BeginOutputReadLine();
                pProcess.BeginErrorReadLine();
                pProcess.StandardInput.WriteLine("frames 300");
                pProcess.StandardInput.WriteLine("press TouchBlocker");
                pProcess.StandardInput.WriteLine("frames 60");
                pProcess.StandardInput.WriteLine("items");
                foreach (string strPress in ary_strPresses)
                {
                    pProcess.StandardInput.WriteLine(strPress);
                    pProcess.StandardInput.WriteLine("frames 10");
                    pProcess.StandardInput.WriteLine("items");
                }
                pProcess.StandardInput.WriteLine("quit");
                pProcess.StandardInput.Close();
                if (!pProcess.WaitForExit(90000))
                    pProcess.Kill(true);
                pProcess.WaitForExit();
                lock (pOutput)
                {
                    string strOutput = pOutput.ToString();
                    Assert.True(pProcess.ExitCode == 0, strOutput);
                    Assert.DoesNotContain("Exception", strOutput);
                    Assert.DoesNotContain("Error:", strOutput);
                    return Listings(strOutput, ary_strPresses.Length + 1);
                }
            }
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

        private static string FindResources()
        {
            for (DirectoryInfo pDir = new DirectoryInfo(AppContext.BaseDirectory); pDir != null; pDir = pDir.Parent)
            {
                string strCandidate = Path.Combine(pDir.FullName, "src", "Resources");
                if (Directory.Exists(strCandidate))
                    return strCandidate;
            }
            throw new DirectoryNotFoundException("src/Resources");
        }

        private static void CopyFolder(string strFrom, string strTo)
        {
            Directory.CreateDirectory(strTo);
            foreach (string strFile in Directory.GetFiles(strFrom))
                File.Copy(strFile, Path.Combine(strTo, Path.GetFileName(strFile)));
            foreach (string strDir in Directory.GetDirectories(strFrom))
                CopyFolder(strDir, Path.Combine(strTo, Path.GetFileName(strDir)));
        }
    }
}
