extern alias GameServer;
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Xunit;
using StandIn = GameServer::GameServer;

namespace Tests.Account
{
    /// <summary>
    /// The account menus of the settings as the player uses them: the start program in processes
    /// of their own with typed lines, against the server stand-in in this process on a free port.
    /// </summary>
    public class AccountTests : IDisposable
    {
        private const string c_strRecovery = "TK2D/Parent Object/Menu_WorldRecovery/Scale Parent/Position Offset Parent/Position Parent/";
        private const string c_strEntry = c_strRecovery + "ScrollableMenu/ScrollableArea ScrollableArea/Content/Scale Parent/Scale Parent/Position Offset/Root/Button Asset_ConfirmButtonNormal";
        private static readonly string[] ary_strToSettings = { "frames 300", "press TouchBlocker", "frames 60", "press Button Asset_Button_MainMenu_Normal", "frames 30", "press SlicedButton Asset_Button_Settings_Normal", "frames 10" };

        private readonly string m_strFolder = Path.Combine(Path.GetTempPath(), "AccountTests_" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            Directory.Delete(m_strFolder, true);
        }

        // Jobs: the first player erases the town's name (confirm takes no empty name), types a new
        // one and finds the town in world recovery. The second player, on a data folder of its own,
        // enters the town's recovery code, picks the recovered town and plays it; its world recovery
        // then lists both towns, the one played last first: scrolled to the end, the list's other
        // town is tapped and played. The first player, left without a town, gets a new one.
        [Fact]
        public void ARenamedTownIsListedAndItsRecoveryCodeGetsItBackOnASecondDataFolder()
        {
            string strName = "Town" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string strFirst = Run("A", ary_strToSettings.Concat(new[] {
                "press SlicedButton Asset_Button_ChangeName_Normal", "frames 10",
                "press SlicedButton Asset_Button_ChangeName_Erase_Normal", "frames 5",
                "press SlicedButton Asset_Button_ChangeName_Confirm_Normal", "frames 5",
                "type " + strName, "frames 60",
                "press SlicedButton Asset_Button_WorldRecovery_Normal", "frames 30", "items" }).ToArray());
            Assert.Contains("SlicedButton Asset_Button_ChangeName_Confirm_Normal (took no press)", strFirst);
            Assert.Equal(1, Count(strFirst, " " + c_strEntry + "\n"));
            StandIn.User pTown = Towns().Single(pUser => pUser.Name == strName);
            StandIn.Player pFirst = pTown.Owner;

            string strSecond = Run("B", ary_strToSettings.Concat(new[] {
                "press SlicedButton Asset_Button_WorldRecovery_Normal", "frames 30",
                "press SlicedButton Asset_Button_WorldRecovery_Code_Normal", "frames 10",
                "type " + StandIn.World.RecoveryCode(pTown), "frames 30",
                "press SlicedButton Asset_Button_ResolveWithWorld_2_Normal", "frames 10",
                "press Button Asset_ButtonConfirmNormal", "frames 300" }).Concat(ary_strToSettings.Skip(3)).Concat(new[] {
                "press SlicedButton Asset_Button_WorldRecovery_Normal", "frames 30", "items",
                "drag ScrollableArea ScrollableArea/Background 0 200", "frames 30",
                "press ScrollableArea ScrollableArea/Background", "frames 300", "items" }).ToArray());
            Assert.DoesNotContain("Exception", strSecond);
            int iSwitch = strSecond.LastIndexOf("> press ", StringComparison.Ordinal);
            Assert.Equal(2, Count(strSecond.Substring(0, iSwitch), " " + c_strEntry + "\n"));
            lock (StandIn.World.Lock)
            {
                Assert.NotSame(pFirst, pTown.Owner);
                Assert.Equal(2, pTown.Owner.Towns.Count);
                Assert.NotSame(pTown, pTown.Owner.Current);
            }
            Assert.Contains(" TK2D/Parent Object/HUD/", strSecond.Substring(iSwitch));

            // The first player, whose only town the second took, starts a new town on its next
            // start, as a new player does.
            int iTowns = Towns().Length;
            string strThird = Run("A", "frames 300", "press TouchBlocker", "frames 60", "items");
            Assert.DoesNotContain("Exception", strThird);
            Assert.Contains(" TK2D/Parent Object/HUD/", strThird);
            Assert.Equal(iTowns + 1, Towns().Length);
        }

        // Job: the server goes down while the player plays: the reconnect menu opens once the game
        // gives up reconnecting, and its reload button brings the town back once the server is up.
        [Fact]
        public void TheReconnectMenuOpensWhenTheServerStopsAndReloadsWhenItIsBack()
        {
            int iPort = StandIn.Program.Start(0);
            using (StartProgram pProgram = new StartProgram(Path.Combine(m_strFolder, "A"), iPort))
            {
                pProgram.Type("frames 300", "press TouchBlocker", "frames 60", "items");
                pProgram.WaitFor("Button Asset_Button_MainMenu_Normal\n");
                StandIn.Program.Stop(iPort);
                pProgram.Type("frames 1000", "items");
                pProgram.WaitFor(" TK2D/Parent Object/Menu Reconnect/");
                StandIn.Program.Start((ushort)iPort);
                pProgram.Type("press SlicedButton Asset_Button_Reload_Normal", "frames 300", "items");
                string strOutput = pProgram.Quit();
                int iPress = strOutput.IndexOf("> press TK2D/Parent Object/Menu Reconnect/", StringComparison.Ordinal);
                Assert.True(iPress > 0, strOutput);
                string strReload = strOutput.Substring(strOutput.IndexOf('\n', iPress));
                Assert.DoesNotContain("NullReferenceException", strOutput);
                Assert.Contains("Button Asset_Button_MainMenu_Normal\n", strReload);
                Assert.DoesNotContain("Menu Reconnect/", strReload);
            }
        }

        // The program in the player's folder, with the typed lines; each run has a server stand-in
        // of its own, and all of them keep the same users and towns.
        private string Run(string strPlayer, params string[] ary_strLines)
        {
            return Tests.Start.StartTests.RunStart(Path.Combine(m_strFolder, strPlayer), ary_strLines);
        }

        private static int Count(string strText, string strPart)
        {
            return (strText.Length - strText.Replace(strPart, string.Empty).Length) / strPart.Length;
        }

        // The towns the server stand-in keeps.
        private static StandIn.User[] Towns()
        {
            lock (StandIn.World.Lock)
            {
                IDictionary dct_pTowns = (IDictionary)typeof(StandIn.World).GetField("m_dct_pId_to_pUser", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(StandIn.World.Get);
                return dct_pTowns.Values.Cast<StandIn.User>().ToArray();
            }
        }

        /// <summary>
        /// The start program in a folder of its own, on a copy of the game's data pointed at the
        /// server's port, taking typed lines while it runs.
        /// </summary>
        private sealed class StartProgram : IDisposable
        {
            private readonly Process m_pProcess;
            private readonly StringBuilder m_pOutput = new StringBuilder();

            public StartProgram(string strFolder, int iPort)
            {
                Tests.Start.StartTests.CopyResources(strFolder, iPort);
                ProcessStartInfo pStart = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
                {
                    WorkingDirectory = strFolder,
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                };
                pStart.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Host.dll"));
                m_pProcess = new Process { StartInfo = pStart };
                m_pProcess.OutputDataReceived += (pSender, pLine) => { lock (m_pOutput) m_pOutput.Append(pLine.Data).Append('\n'); };
                m_pProcess.ErrorDataReceived += (pSender, pLine) => { lock (m_pOutput) m_pOutput.Append(pLine.Data).Append('\n'); };
                m_pProcess.Start();
                m_pProcess.BeginOutputReadLine();
                m_pProcess.BeginErrorReadLine();
            }

            public void Type(params string[] ary_strLines)
            {
                foreach (string strLine in ary_strLines)
                    m_pProcess.StandardInput.WriteLine(strLine);
                m_pProcess.StandardInput.Flush();
            }

            // Waits for the program to write the text (two minutes at most).
            public void WaitFor(string strText)
            {
                for (int i = 0; i < 1200 && !Output().Contains(strText); ++i)
                    Thread.Sleep(100);
                Assert.True(Output().Contains(strText), Output());
            }

            // Ends the input and returns all the program wrote.
            public string Quit()
            {
                m_pProcess.StandardInput.Close();
                if (!m_pProcess.WaitForExit(120000))
                    m_pProcess.Kill(true);
                m_pProcess.WaitForExit();
                Assert.True(m_pProcess.ExitCode == 0, Output());
                return Output();
            }

            public void Dispose()
            {
                if (!m_pProcess.HasExited)
                    m_pProcess.Kill(true);
                m_pProcess.Dispose();
            }

            private string Output()
            {
                lock (m_pOutput) return m_pOutput.ToString();
            }
        }
    }
}
