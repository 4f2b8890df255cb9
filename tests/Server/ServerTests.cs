extern alias GameServer;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using Ralrevan.Gameserver.Base.Proto;
using Ralrevan.Gameserver.Worldbuilder.Proto;
using RALREVAN;
using PlayerMarketSaleInfo = RALREVAN.WB.PlayerMarketSaleInfo;
using ServerCommunication = RALREVAN.WB.ServerCommunication;
using VisitManager = RALREVAN.WB.VisitManager;
using UnityEngine;
using Xunit;

namespace Tests.Server
{
    /// <summary>
    /// The game's own client (ConnectionManager, ServerCommunication and the managers that call it)
    /// against the server stand-in, which listens in this process on a free port. Each client is a
    /// scene of its own, with the game's components and the data its server path reads.
    /// </summary>
    public class ServerTests : IDisposable
    {
        private static readonly Lazy<int> s_iPort = new Lazy<int>(() => GameServer::GameServer.Program.Start(0));

        // The market id of what the tests trade.
        private const uint MarketId = 7;

        private readonly List<string> m_lst_strFolders = new List<string>();
        private readonly TextWriter m_pConsole = Console.Out;
        private readonly StringWriter m_pLog = new StringWriter();
        // The server writes its log from its own threads; the synchronized writer locks itself.
        private readonly TextWriter m_pSyncLog;

        public ServerTests()
        {
            m_pSyncLog = TextWriter.Synchronized(m_pLog);
            Console.SetOut(m_pSyncLog);
        }

        public void Dispose()
        {
            Console.SetOut(m_pConsole);
            m_pConsole.Write(Log());
            HostLoop.ClearScene();
            foreach (string strFolder in m_lst_strFolders)
                Directory.Delete(strFolder, true);
        }

        [Fact]
        public void ANewUserSavesAndASecondStartLoadsTheSaveBack()
        {
            // First start: sign up, name the town, put up a sale, see it in the storefront and save.
            StartClient(NewFolder());
            ServerCommunication.Response<AuthData> pSignUp = new ServerCommunication.Response<AuthData>();
            Run(RALREVAN.IdentityManager.Get.CreateAnonymousPlayerId(pSignUp));
            Assert.Equal(0, pSignUp.responseCode);
            string strUserId = ConnectionManager.Get.UserId;
            Assert.NotNull(strUserId);
            ServerCommunication.Response<TimeResponseData> pTime = new ServerCommunication.Response<TimeResponseData>();
            Run(TimeManager.Get.FetchTimeFromServer(pTime));
            Assert.Equal(0, pTime.responseCode);
            NameTown("Town of the first start");
            PutUpSale(1, 4, 25);
            GameSaver.Get.RequestSave(RALREVAN.WB.SaveGameContexts_WB.Get.PlayerMarket);
            Run(GameSaver.Get.ForceImmediateSave(GameSaver.YieldType.WaitForSaveResponse));
            PersistentDataManager.Get.Data.AnonymousPlayerId = RALREVAN.IdentityManager.Get.AnonymousIdString;
            PersistentDataManager.Get.EnableSave();

            // Second start: the kept credentials sign in and the saved state comes back.
            StartClient(Application.persistentDataPath);
            Assert.True(RALREVAN.IdentityManager.Get.HasExistingPlayer);
            ServerCommunication.GenericResponse pLogin = new ServerCommunication.GenericResponse();
            Run(RALREVAN.IdentityManager.Get.Login(pLogin));
            Assert.Equal(0, pLogin.responseCode);
            Assert.Equal(strUserId, ConnectionManager.Get.UserId);

            ServerCommunication.Response<GameStateList> pGameState = new ServerCommunication.Response<GameStateList>();
            Run(ServerCommunication.Get.GetGameState(GameSaver.Get.GetAllContexts(), pGameState));
            Assert.Equal(0, pGameState.responseCode);
            Run(GameRestorer.Get.RestoreGame(pGameState.data.GameStates));
            PlayerMarketSaleInfo pRestored = RALREVAN.WB.PlayerMarketManager.Get.GetSaleInfos_Storefront()[1];
            Assert.Equal(new uint[] { MarketId, 4, 25 }, new[] { pRestored.MarketID, pRestored.Quantity, pRestored.Price });

            ServerCommunication.GenericResponse pName = new ServerCommunication.GenericResponse();
            Run(RALREVAN.WB.IdentityManager.Get.RestoreWorldName(pName));
            Assert.Equal(0, pName.responseCode);
            Assert.Equal("Town of the first start", RALREVAN.WB.IdentityManager.Get.WorldName);
        }

        [Fact]
        public void ASecondUserVisitsTheFirstOnesTownAndBuysItsOffering()
        {
            // The seller signs up and puts up a sale.
            string strSellerFolder = NewFolder();
            StartClient(strSellerFolder);
            Run(RALREVAN.IdentityManager.Get.CreateAnonymousPlayerId(new ServerCommunication.Response<AuthData>()));
            string strSellerAnonymousId = RALREVAN.IdentityManager.Get.AnonymousIdString;
            NameTown("Seller town");
            ServerCommunication.OfferingId pSaleId = PutUpSale(2, 3, 40);

            // The buyer signs up, finds the sale's ad in the listings (as the newsstand shows
            // them), visits the seller's town and buys from its storefront.
            StartClient(NewFolder());
            Run(RALREVAN.IdentityManager.Get.CreateAnonymousPlayerId(new ServerCommunication.Response<AuthData>()));
            NameTown("Buyer town");
            Run(RALREVAN.WB.PlayerMarketManager.Get.RequestSaleInfos_Listings());
            PlayerMarketSaleInfo pListing = RALREVAN.WB.PlayerMarketManager.Get.GetSaleInfos_Listings().Find(pSale => pSale.SaleID == pSaleId);
            Assert.NotNull(pListing);
            ServerCommunication.UserId pSellerId = pListing.SellerId.Value;
            Run(VisitManager.Get.GatherInfoForVisit(pSellerId));
            ServerCommunication.Response<GetTownInfoResponseData> pTownInfo = VisitManager.Get.GetResult_Foreign_GetTownInfo();
            Assert.Equal(0, pTownInfo.responseCode);
            Assert.Equal("Seller town", pTownInfo.data.UserInfo.Name);
            EnterWorld(pSellerId);
            PlayerMarketSaleInfo pOffered = WatchStorefront()[2];
            Assert.True(pSaleId == pOffered.SaleID);
            Assert.False(pOffered.Sold);
            // What the storefront's purchase sends for the sale of the slot.
            ServerCommunication.GenericResponse pBought = new ServerCommunication.GenericResponse();
            Run(ServerCommunication.Get.BuyOffering(pOffered.SaleID, pBought));
            Assert.Equal(0, pBought.responseCode);

            // The seller, back in its town, finds the sale sold to the buyer.
            StartClient(strSellerFolder);
            RALREVAN.IdentityManager.Get.Initialize(strSellerAnonymousId);
            Run(RALREVAN.IdentityManager.Get.Login(new ServerCommunication.GenericResponse()));
            Assert.Equal("Buyer town", WatchStorefront()[2].SoldToName);
        }

        [Fact]
        public void TheProgramSignsUpSavesAndOnItsSecondStartLoadsTheSave()
        {
            string strFolder = NewFolder();
            Tests.Start.StartTests.CopyResources(strFolder, s_iPort.Value);

            // First start: the new town is signed up and saved once the player taps to continue.
            string strFirst = RunProgram(strFolder);
            string strSaveGame = File.ReadAllText(Path.Combine(strFolder, "PersistentData", "SaveGame.json"));
            Assert.Contains("\"AnonymousPlayerId\":\"", System.Text.Json.JsonDocument.Parse(strSaveGame).RootElement.GetProperty("strData").GetString());
            Assert.Contains("createUser -> 0", strFirst);
            Assert.Contains("setGameState -> 0", strFirst);

            // Second start: the kept id signs the same user in and its save comes back.
            string strSecond = RunProgram(strFolder);
            Assert.Contains("authenticate -> 0", strSecond);
            Assert.Contains("getGameState -> 0", strSecond);
            Assert.DoesNotContain("createUser", strSecond);
        }

        // Runs the start program in the folder with its typed lines (the loading, a tap on the
        // tap-to-continue screen, the world's first frames) and returns what the program and the
        // server logged meanwhile.
        private string RunProgram(string strFolder)
        {
            int iLogStart = Log().Length;
            ProcessStartInfo pStart = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet");
            pStart.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Host.dll"));
            pStart.WorkingDirectory = strFolder;
            pStart.RedirectStandardInput = true;
            pStart.RedirectStandardOutput = true;
            using (Process pProgram = Process.Start(pStart))
            {
                pProgram.OutputDataReceived += (pSender, pLine) => m_pSyncLog.WriteLine(pLine.Data);
                pProgram.BeginOutputReadLine();
                pProgram.StandardInput.Write("frames 300\npress TouchBlocker\nframes 150\nquit\n");
                pProgram.StandardInput.Close();
                if (!pProgram.WaitForExit(120000))
                {
                    pProgram.Kill();
                }
                pProgram.WaitForExit();
            }
            return Log().Substring(iLogStart);
        }

        #region Client
        private string NewFolder()
        {
            string strFolder = Path.Combine(Path.GetTempPath(), "ServerTests_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(strFolder);
            m_lst_strFolders.Add(strFolder);
            return strFolder;
        }

        // What the create-sale menu sends for an advertised sale in a slot of the storefront; the sale then
        // shows in that slot of the storefront read back from the server.
        private ServerCommunication.OfferingId PutUpSale(int iSlot, uint uiQuantity, uint uiPrice)
        {
            ServerCommunication.Response<OfferingIdData> pResult = new ServerCommunication.Response<OfferingIdData>();
            Run(ServerCommunication.Get.AddOffering(MarketId, null, (uint)iSlot, uiQuantity, uiPrice, 3600, 1, 3600, pResult));
            Assert.Equal(0, pResult.responseCode);
            Assert.True(WatchStorefront()[iSlot].SaleID == pResult.data.OfferingId);
            return pResult.data.OfferingId;
        }

        private List<PlayerMarketSaleInfo> WatchStorefront()
        {
            RALREVAN.WB.PlayerMarketManager.Get.Initialize();
            RALREVAN.WB.PlayerMarketManager.Get.WatchSaleInfos_Storefront(iSlot => { });
            Frames(() => RALREVAN.WB.PlayerMarketManager.Get.AreStorefrontSlotsPopulatedFromServer());
            return RALREVAN.WB.PlayerMarketManager.Get.GetSaleInfos_Storefront();
        }

        private void NameTown(string strName)
        {
            ServerCommunication.GenericResponse pResult = new ServerCommunication.GenericResponse();
            Run(RALREVAN.WB.IdentityManager.Get.UpdateUser(strName, false, pResult, 10, 100, 5));
            Assert.Equal(0, pResult.responseCode);
        }

        /// <summary>
        /// A client as the program starts one: the scene's engine objects, the game's components,
        /// the persistent data of its folder and the data the server path reads, pointed at the
        /// stand-in's port.
        /// </summary>
        private void StartClient(string strFolder)
        {
            Application.persistentDataPath = strFolder;
            HostLoop.LoadScene("Server", () =>
            {
                GameObject pEngine = new GameObject("Engine");
                pEngine.AddComponent<RALREVANEngine>();
                InputFiles pInputFiles = pEngine.AddComponent<InputFiles>();
                pInputFiles.JSON_BuildVersion = Resources.Load<TextAsset>("Scene/BuildVersion");
                pInputFiles.JSON_SaveGame = Resources.Load<TextAsset>("Scene/SaveGame");
                pInputFiles.JSON_Server = Resources.Load<TextAsset>("Scene/Server");
                pInputFiles.JSON_ServerSettings = Resources.Load<TextAsset>("Scene/ServerSettings");
                RALREVAN.DebugOptions pDebugOptions = pEngine.AddComponent<RALREVAN.DebugOptions>();
                pDebugOptions.ServerErrors = new RALREVAN.DebugOptions._ServerErrors();
                pDebugOptions.SplitRegionOverride = "US";
                pDebugOptions.ScreenResolutionOverrides = new RALREVAN.DebugOptions.ScreenResolutionOverride[0];
                pEngine.AddComponent<RALREVAN.TK2D.DebugOptions>();
                pEngine.AddComponent<Game.DebugOptions>();
                pEngine.AddComponent<Dalvatia.DebugOptions>();
                new GameObject("TK2D").AddComponent<RALREVAN.TK2D.MTLTK2D>().ConfigurationFile = Resources.Load<TextAsset>("TK2D/Configuration");
            });
            RALREVAN.GameComponentRegistrar.RegisterGameComponentTypes();
            RALREVAN.TK2D.GameComponentRegistrar.RegisterGameComponentTypes();
            RALREVAN.Prime31.GameComponentRegistrar.RegisterGameComponentTypes();
            RALREVAN.WB.GameComponentRegistrar.RegisterGameComponentTypes();
            RALREVAN.WB2D.GameComponentRegistrar.RegisterGameComponentTypes();
            Dalvatia.GameComponentRegistrar.RegisterGameComponentTypes();
            Game.GameComponentRegistrar.RegisterGameComponentTypes();
            RALREVANEngine.Get.InstantiateGameComponents();
            Run(Load());
        }

        // The loading steps of the scene's startup that the server path needs, in their order.
        private IEnumerator Load()
        {
            RALREVAN.JSONData.Get.LoadSaveGameVersion();
            PersistentDataManager.Get.ReadFromFileAndDeserialize();
            RALREVAN.TK2D.MTLTK2D.Get.Initialize("English");
            RALREVAN.JSONData.Get.LoadOtherNonVersionableFiles();
            yield return RALREVANEngine.Get.StartCoroutine(SplitSettings.Get.Initialize());
            yield return RALREVANEngine.Get.StartCoroutine(InputFileManager.Get.LoadAllFiles());
            RALREVAN.JSONData.Get.LoadAllJSONs("English");
            RALREVAN.WB.JSONData.Get.LoadAllJSONs();
            GameSaver.Get.Initialize();
            GameRestorer.Get.Initialize();
            RALREVAN.IdentityManager.Get.Initialize(PersistentDataManager.Get.Data.AnonymousPlayerId);
            VisitManager.Get.Initialize();
            EnterWorld(new ServerCommunication.UserId(Google.Protobuf.ByteString.CopyFrom(new byte[12])));
            RALREVAN.WB.PlayerMarketManager.Get.Initialize();
            RALREVAN.JSONData.Get.Tuning_Base.ServerURLs.ApiPort = (ushort)s_iPort.Value;
            URLManager.Get.Initialize(RALREVAN.JSONData.Get.Server.ServerBranch);
        }

        // The world the game logic is in, as its world start sets it (the home world is the id of
        // twelve zero bytes); the tests leave out the building of the world's views.
        private static void EnterWorld(ServerCommunication.UserId pWorldId)
        {
            SetField(typeof(RALREVAN.WB.GameLogic), RALREVAN.WB.GameLogic.Get, "m_pUserIDOfCurrentWorld", (ServerCommunication.UserId?)pWorldId);
        }

        private static void SetField(Type pType, object pTarget, string strField, object pValue)
        {
            pType.GetField(strField, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(pTarget, pValue);
        }
        #endregion

        #region Frames
        // Runs frames until the routine ends; the server answers on its own threads meanwhile.
        private void Run(IEnumerator pRoutine)
        {
            bool bDone = false;
            RALREVANEngine.Get.StartCoroutine(Then(pRoutine, () => bDone = true));
            Frames(() => bDone);
        }

        // Frames last as long as they take, so the client's timeouts count real time. The game
        // logs what goes wrong in a frame (an exception, an error it handles): none may.
        private void Frames(Func<bool> fnDone)
        {
            System.Diagnostics.Stopwatch pClock = System.Diagnostics.Stopwatch.StartNew();
            TimeSpan pLastFrame = TimeSpan.Zero;
            while (!fnDone())
            {
                Assert.True(pClock.Elapsed.TotalSeconds < 20, "Still waiting after 20 seconds");
                Thread.Sleep(1);
                HostLoop.Step((float)(pClock.Elapsed - pLastFrame).TotalSeconds);
                pLastFrame = pClock.Elapsed;
                Assert.DoesNotContain("Error: ", Log());
            }
        }

        private string Log()
        {
            lock (m_pSyncLog)
            {
                return m_pLog.ToString();
            }
        }

        private static IEnumerator Then(IEnumerator pRoutine, Action fnDone)
        {
            yield return RALREVANEngine.Get.StartCoroutine(pRoutine);
            fnDone();
        }
        #endregion
    }
}
