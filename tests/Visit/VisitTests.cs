using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace Tests.Visit
{
    /// <summary>
    /// Two players through the start program against one server stand-in (a program of its own, so
    /// that only these two towns trade on it): the first restores its auction house and puts up an
    /// advertised sale, the second restores its newsstand, picks the sale, visits the seller's town,
    /// buys from its storefront and goes home.
    /// </summary>
    public class VisitTests : IDisposable
    {
        // The landmarks' world positions on the map (the auction house, the newsstand).
        private const string AuctionHouse = "tap 384 392";
        private const string Newsstand = "tap 512 456";
        private const string Storefront = "press TK2D/Parent Object/Menu PlayerMarket Storefront/Scale Parent/Position Offset Parent/Position Parent/ScrollableMenu/ScrollableArea ScrollableArea/Background";

        private readonly string m_strFolder = Path.Combine(Path.GetTempPath(), "VisitTests_" + Guid.NewGuid().ToString("N"));
        private readonly StringBuilder m_pServerLog = new StringBuilder();
        private Process m_pServer;

        public void Dispose()
        {
            if (m_pServer != null)
            {
                m_pServer.Kill();
                m_pServer.WaitForExit();
            }
            if (Directory.Exists(m_strFolder))
                Directory.Delete(m_strFolder, true);
        }

        [Fact]
        public void ASecondUserVisitsTheFirstOnesTownAndBuysItsOffering()
        {
            int iPort = StartServer();
            foreach (string strPlayer in new[] { "A", "B" })
                Tests.Start.StartTests.CopyResources(Path.Combine(m_strFolder, strPlayer), iPort);

            // The seller: restore the auction house (tap, invest, tap when done), open its
            // storefront, pick the first slot and put up the first good, advertised as offered.
            string strSeller = RunProgram("A",
                "frames 300", "press TouchBlocker", "frames 150",
                AuctionHouse, "frames 10", "press Button Asset_ButtonUnlock", "frames 90", AuctionHouse, "frames 10", AuctionHouse, "frames 10",
                Storefront, "frames 10",
                "press TK2D/Parent Object/Menu PlayerMarket CreateSale/Scale Parent/Position Offset Parent/Position Parent/ScrollableMenu/ScrollableArea ScrollableArea/Background", "frames 5",
                "press SlicedButton Asset_Button_CreateSale", "frames 30");
            Assert.Contains("addOffering -> 0", strSeller);

            // The buyer: restore the newsstand, pick the listing, visit, buy from the storefront
            // that opens on arrival, then go home.
            string strBuyer = RunProgram("B",
                "frames 300", "press TouchBlocker", "frames 150",
                Newsstand, "frames 10", "press Button Asset_ButtonUnlock", "frames 90", Newsstand, "frames 10", Newsstand, "frames 30",
                "press SlicedButton Asset_Listing_Entry", "frames 150",
                Storefront, "frames 30",
                "press Button Asset_Home_Normal", "frames 120");
            Assert.Matches("queryRandomAds -> 0[\\s\\S]*getTownInfo -> 0[\\s\\S]*buyOffering -> 0[\\s\\S]*getGameState -> 0", strBuyer);
        }

        // The server stand-in as a program on a free port; its log is kept.
        private int StartServer()
        {
            ProcessStartInfo pStart = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet");
            pStart.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "GameServer.dll"));
            pStart.ArgumentList.Add("0");
            pStart.RedirectStandardOutput = true;
            m_pServer = Process.Start(pStart);
            Match pListening = Match.Empty;
            while (!pListening.Success)
                pListening = Regex.Match(m_pServer.StandardOutput.ReadLine() ?? "listening on 127.0.0.1:0", "listening on 127\\.0\\.0\\.1:([0-9]+)");
            new System.Threading.Thread(() =>
            {
                string strLine;
                while ((strLine = m_pServer.StandardOutput.ReadLine()) != null)
                    lock (m_pServerLog) m_pServerLog.AppendLine(strLine);
            }) { IsBackground = true }.Start();
            return int.Parse(pListening.Groups[1].Value);
        }

        // Runs the start program in the player's folder with the typed lines and returns what the
        // server logged meanwhile.
        private string RunProgram(string strPlayer, params string[] ary_strLines)
        {
            int iLogStart;
            lock (m_pServerLog) iLogStart = m_pServerLog.Length;
            ProcessStartInfo pStart = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet");
            pStart.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Host.dll"));
            pStart.WorkingDirectory = Path.Combine(m_strFolder, strPlayer);
            pStart.RedirectStandardInput = true;
            pStart.RedirectStandardOutput = true;
            using (Process pProgram = Process.Start(pStart))
            {
                pProgram.OutputDataReceived += (pSender, pLine) => { };
                pProgram.BeginOutputReadLine();
                pProgram.StandardInput.Write(string.Join("\n", ary_strLines) + "\nquit\n");
                pProgram.StandardInput.Close();
                if (!pProgram.WaitForExit(120000))
                    pProgram.Kill();
                pProgram.WaitForExit();
            }
            lock (m_pServerLog) return m_pServerLog.ToString().Substring(iLogStart);
        }
    }
}
