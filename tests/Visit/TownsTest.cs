using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using System.Text;
using System.Text.Json;
using Google.Protobuf;
using RALREVAN;
using Xunit;

namespace Tests.Visit
{
    /// <summary>
    /// Players that run the start program, each in a folder of its own, against one server stand-in
    /// loaded in a context of its own, so that its world holds only these players' towns; the asserts
    /// read the towns' saves the server keeps.
    /// </summary>
    public abstract class TownsTest : IDisposable
    {
        protected readonly string m_strFolder = Path.Combine(Path.GetTempPath(), "TownsTest_" + Guid.NewGuid().ToString("N"));
        private readonly TextWriter m_pConsole = Console.Out;
        private readonly StringWriter m_pLog = new StringWriter();
        // The server writes its log from its own threads; the synchronized writer locks itself.
        private readonly TextWriter m_pServerLog;
        private readonly object m_pWorld;
        private readonly int m_iPort;

        // A start of the program: the loading, and the tap that continues into the town.
        internal static readonly string[] Start = { "frames 300", "press TouchBlocker", "frames 150" };
        // A new town's first start, on past the tutorial.
        internal static readonly string[] NewTown = [.. Start, .. Tests.WB.CityJobsTests.SkipTutorial];
        // A town's next start after the tutorial opens its view on its first unrestored landmark:
        // the auction house's on (10, 18), or once it is restored the newsstand's on (14, 18); a
        // touch held there pans the view back to the default one on (12, 12), where the tests' map
        // positions lie.
        internal static readonly string[] StartOnTheNewsstand = [.. Start, "hold 640 360 -128 128", "frames 5"];
        internal static readonly string[] StartOnTheAuctionHouse = [.. Start, "hold 640 360 -256 64", "frames 5"];
        // The first slot of the open storefront.
        internal const string Storefront = "press TK2D/Parent Object/Menu PlayerMarket Storefront/Scale Parent/Position Offset Parent/Position Parent/ScrollableMenu/ScrollableArea ScrollableArea/Background";
        // A new town restores its auction house (tap, invest, then tap it once to finish and once
        // to open it), picks its storefront's first slot and puts up its first good, advertised.
        internal static readonly string[] PutUpASale =
        {
            "tap 384 392", "frames 10", "press Button Asset_ButtonUnlock", "frames 90", "tap 384 392", "frames 10", "tap 384 392", "frames 10",
            Storefront, "frames 10",
            "press TK2D/Parent Object/Menu PlayerMarket CreateSale/Scale Parent/Position Offset Parent/Position Parent/ScrollableMenu/ScrollableArea ScrollableArea/Background", "frames 5",
            "press SlicedButton Asset_Button_CreateSale", "frames 30"
        };
        // A new town restores its newsstand the same way and opens it on its listings.
        internal static readonly string[] RestoreTheNewsstand =
        {
            "tap 512 456", "frames 10", "press Button Asset_ButtonUnlock", "frames 90", "tap 512 456", "frames 10", "tap 512 456", "frames 30"
        };
        // A new town restores its newsstand, picks the first listing and visits its seller, whose
        // storefront opens on arrival and is closed.
        internal static readonly string[] VisitTheSeller =
            [.. RestoreTheNewsstand, "press SlicedButton Asset_Listing_Entry", "frames 150", "press SlicedButton Asset_Button_Close_Normal", "frames 10"];

        // What the program printed in its last run.
        protected string m_strOutput;

        protected TownsTest()
        {
            m_pServerLog = TextWriter.Synchronized(m_pLog);
            Console.SetOut(m_pServerLog);
            m_pWorld = LoadServer(GetType().Name, out m_iPort);
        }

        // A server stand-in of the test's own, listening on a free port, so that only the test's
        // towns and sales are on it; its world, which the asserts read.
        internal static object LoadServer(string strName, out int iPort)
        {
            Assembly pServer = new AssemblyLoadContext(strName).LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, "GameServer.dll"));
            iPort = (int)pServer.GetType("GameServer.Program").GetMethod("Start").Invoke(null, new object[] { (ushort)0 });
            return pServer.GetType("GameServer.World").GetProperty("Get").GetValue(null);
        }

        public void Dispose()
        {
            Console.SetOut(m_pConsole);
            if (Directory.Exists(m_strFolder))
                Directory.Delete(m_strFolder, true);
        }

        // Runs the start program in the player's folder with the typed lines and returns what the
        // server logged meanwhile; the game logs no error.
        protected string RunProgram(string strPlayer, params string[] ary_strLines)
        {
            string strFolder = Path.Combine(m_strFolder, strPlayer);
            if (!Directory.Exists(strFolder))
                Tests.Start.StartTests.CopyResources(strFolder, m_iPort);
            int iLogStart = ServerLog().Length;
            StringBuilder pOutput = new StringBuilder();
            ProcessStartInfo pStart = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet");
            pStart.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Host.dll"));
            pStart.WorkingDirectory = strFolder;
            pStart.RedirectStandardInput = true;
            pStart.RedirectStandardOutput = true;
            using (Process pProgram = Process.Start(pStart))
            {
                pProgram.OutputDataReceived += (pSender, pLine) => { lock (pOutput) pOutput.AppendLine(pLine.Data); };
                pProgram.BeginOutputReadLine();
                pProgram.StandardInput.Write(string.Join("\n", ary_strLines) + "\nquit\n");
                pProgram.StandardInput.Close();
                if (!pProgram.WaitForExit(120000))
                    pProgram.Kill();
                pProgram.WaitForExit();
            }
            lock (pOutput)
                m_strOutput = pOutput.ToString();
            Assert.False(m_strOutput.Contains("Error:"), m_strOutput);
            return ServerLog().Substring(iLogStart);
        }

        private string ServerLog()
        {
            lock (m_pServerLog)
                return m_pLog.ToString();
        }

        // How many of the resource the player's town holds in its last save on the server: the
        // player is found by the id its program keeps, the count read from the resources context.
        protected long Count(string strPlayer, string strResourceCode)
        {
            string strSaveGame = File.ReadAllText(Path.Combine(m_strFolder, strPlayer, "PersistentData", "SaveGame.json"));
            string strData = JsonDocument.Parse(strSaveGame).RootElement.GetProperty("strData").GetString();
            ByteString pSecret = ByteString.FromBase64(JsonDocument.Parse(strData).RootElement.GetProperty("Data").GetProperty("AnonymousPlayerId").GetString());
            object pPlayer = ((IDictionary)Field(m_pWorld, "m_dct_pSecret_to_pPlayer"))[pSecret];
            IDictionary dct_iType_to_pState = (IDictionary)Field(Field(pPlayer, "Current"), "dct_iType_to_pState");
            // The resources context is 1 (Game.SaveGameContexts).
            ResourcesContextData pContext = new RestoreCode(((ByteString)dct_iType_to_pState[1]).ToByteArray(), 0).GetMessage<ResourcesContextData>();
            return new ResourceCollection(0, ResourceManagerData.Parser.ParseFrom(pContext.ResourceManagerData).ResourceCollection).GetResourceCount(strResourceCode);
        }

        internal static object Field(object pObject, string strField)
        {
            return pObject.GetType().GetField(strField, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(pObject);
        }
    }
}
