extern alias GameServer;
using System;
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

        [Fact]
        public void TheWorldStartsToTheHUDAndItsMainButtonOpensTheMainMenuAndItsSettings()
        {
            string strOutput = RunStart(m_strFolder,
                "frames 300",
                "press TouchBlocker",
                "frames 60",
                "items",
                "press Button Asset_Button_MainMenu_Normal",
                "frames 30",
                "items",
                "press SlicedButton Asset_Button_Settings_Normal",
                "frames 10",
                "items",
                "quit");

            string strHUDButton = "TK2D/Parent Object/HUD/Scale Parent/Position Offset Parent/Position Parent/Button Asset_Button_MainMenu_Normal";
            int iPress = strOutput.IndexOf("> press " + strHUDButton, StringComparison.Ordinal);
            int iSettings = strOutput.IndexOf("> press TK2D/Parent Object/Main Menu/", StringComparison.Ordinal);
            Assert.True(iPress > 0 && iSettings > iPress, strOutput);
            Assert.Matches("> [0-9]+ " + strHUDButton + "\n", strOutput.Substring(0, iPress));
            string strMainMenu = strOutput.Substring(iPress, iSettings - iPress);
            foreach (string strButton in new[] { "Social", "WorldEditor", "Settings" })
                Assert.Matches("> [0-9]+ TK2D/Parent Object/Main Menu/Scale Parent/Position Offset Parent/Position Parent/SlicedButton Asset_Button_" + strButton + "_Normal\n", strMainMenu);
            Assert.Matches("> [0-9]+ TK2D/Parent Object/Menu Settings/", strOutput.Substring(iSettings));
            Assert.DoesNotMatch("> [0-9]+ TK2D/Parent Object/Main Menu/", strOutput.Substring(iSettings));
            Assert.DoesNotContain("Exception", strOutput);
            Assert.DoesNotContain("Error:", strOutput);
        }

        // Runs the program in the folder, on a copy of the game's data pointed at a server of its
        // own, with the typed lines; returns what the program wrote.
        internal static string RunStart(string strFolder, params string[] ary_strLines)
        {
            int iPort = GameServer::GameServer.Program.Start(0);
            CopyResources(strFolder, iPort);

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
            pStart.ArgumentList.Add(Path.Combine(strFolder, "PersistentData"));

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
                File.Copy(strFile, strCopy);
            }
            string strTuning = Path.Combine(strResources, "InputFiles", "JSON", "Base", "Tuning", "Tuning_Packaged_Standard_001.txt");
            File.WriteAllText(strTuning, Regex.Replace(File.ReadAllText(strTuning), "\"ApiPort\": [0-9]+", "\"ApiPort\": " + iPort));
        }
    }
}
