extern alias GameServer;
using System.IO;
using System.Text.RegularExpressions;
using Game;
using RALREVAN;
using Tests.WB;
using Xunit;
using Xunit.Abstractions;
using AudioManager = RALREVAN.AudioManager;
using ResourceManager = RALREVAN.ResourceManager;
using SettingsManager = Game.SettingsManager;
using StartTests = Tests.Start.StartTests;

namespace Tests.Settings
{
    /// <summary>
    /// The stores, settings, theater, notifications and tuning-change notice in the start program's
    /// scene, as the player reaches them with typed lines: offline, or against the server stand-in
    /// in this process where a job needs the next start.
    /// </summary>
    public class SettingsTests : GameTest
    {
        private const string c_strStore = "TK2D/Parent Object/Menu Resource Store/Scale Parent/Position Offset Parent/Position Parent/";
        // The theater's place on the map.
        private const string c_strTheater = "tap 224 344";
        private static readonly string[] c_ary_strToSettings = { "press Button Asset_Button_MainMenu_Normal", "frames 30", "press SlicedButton Asset_Button_Settings_Normal", "frames 30", "items" };

        public SettingsTests(ITestOutputHelper pOutput) : base(pOutput)
        {
        }

        [Fact]
        public void BothStoresListTheirProductsAndAPurchaseIsRefusedAsUnpaid()
        {
            StartGame();
            long lSC = ResourceManager.Get.GetResourceCount("sc");
            long lHC = ResourceManager.Get.GetResourceCount("hc");

            // Each store lists its three products; the hard currency's first is bought.
            string strStores = Type("press TouchBlocker", "frames 60", "press SC Parent/Button Asset_Normal", "frames 30", "items",
                "press " + c_strStore + "Button Asset_Normal", "frames 30", "press HC Parent/Button Asset_Normal", "frames 30", "items");
            Assert.Equal(6, Regex.Matches(strStores, "> [0-9]+ " + c_strStore + "Resource Store Entry/SlicedButton Asset_StoreEntry_Background\n").Count);
            string strPurchase = Type("press " + c_strStore + "Resource Store Entry/SlicedButton Asset_StoreEntry_Background", "frames 30", "items");

            // The store refuses it as unpaid and closes; the wallet is as it was.
            Assert.Contains("[GoogleIAB] purchase com.example.citybuilder.hc_1", strPurchase);
            Assert.Contains("Purchase request failed with result Fail_APIError", strPurchase);
            Assert.DoesNotMatch("> [0-9]+ TK2D/Parent Object/Menu Resource Store/", strPurchase);
            Assert.Equal(lSC, ResourceManager.Get.GetResourceCount("sc"));
            Assert.Equal(lHC, ResourceManager.Get.GetResourceCount("hc"));
        }

        [Fact]
        public void TheSettingsTogglesAndSoundVolumeAreKeptOnTheNextStart()
        {
            int iPort = StartNewPlayerOnline();

            // The sound slider is dragged down; the advanced settings' first check box (hard
            // currency confirmation) and sixth (the away notice) are switched.
            string strSettings = Type(c_ary_strToSettings);
            string strAdvanced = Type("drag " + Item(strSettings, "Menu Settings", 7) + " 100 0", "frames 10",
                "press SlicedButton Asset_Button_Advanced_Normal", "frames 30", "items");
            Type("press " + Item(strAdvanced, "Menu Advanced Settings", 5), "frames 10", "press " + Item(strAdvanced, "Menu Advanced Settings", 10), "frames 150");
            float fVolume = AudioManager.Get.GetVolume(AudioGroupContexts.Get.SFX);
            Assert.InRange(fVolume, 0.01f, 0.99f);
            Assert.True(SettingsManager.Get.HardCurrencyConfirmation);
            Assert.False(SettingsManager.Get.NotificationAwayAwhile);

            // The next start has them as they were left.
            StartGame(iPort);
            Assert.Equal(fVolume, AudioManager.Get.GetVolume(AudioGroupContexts.Get.SFX));
            Assert.True(SettingsManager.Get.HardCurrencyConfirmation);
            Assert.False(SettingsManager.Get.NotificationAwayAwhile);
        }

        // Job: the HUD's debug button opens the debug menu, whose one button, Audio, opens the
        // music's and the sound effects' toggles; each switches its audio group.
        [Fact]
        public void TheDebugMenusAudioTogglesSwitchTheirAudioGroups()
        {
            StartGame();
            string strDebug = Type("press TouchBlocker", "frames 60", "press TK2D/Parent Object/SlicedButton Button_Normal", "frames 30", "items");
            Assert.Equal(new[] { "X", "A", "Audio" }, DebugMenuButtonTexts());
            string strAudio = Type("press " + Item(strDebug, "Debug Menu", 4), "frames 30", "items");
            Assert.Equal(new[] { "<=", "A", "Toggle\nMusic", "Toggle\nSFX" }, DebugMenuButtonTexts());

            Type("press " + Item(strAudio, "Debug Menu", 4), "frames 10");
            Assert.False(AudioManager.Get.IsAudioGroupEnabled(AudioGroupContexts.Get.Music));
            Assert.True(AudioManager.Get.IsAudioGroupEnabled(AudioGroupContexts.Get.SFX));
            Type("press " + Item(strAudio, "Debug Menu", 5), "frames 10");
            Assert.False(AudioManager.Get.IsAudioGroupEnabled(AudioGroupContexts.Get.SFX));
        }

        private static string[] DebugMenuButtonTexts()
        {
            return System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(System.Linq.Enumerable.Where(UnityEngine.GameObject.Find("TK2D/Parent Object/Debug Menu")
                .GetComponentsInChildren<RALREVAN.TK2D.Button>(), pButton => pButton.Text != null), pButton => pButton.Text.GetText()));
        }

        // Job: the advanced settings read in words, each check box's line its own.
        [Fact]
        public void TheAdvancedSettingsReadInWords()
        {
            StartGame();
            Type("press TouchBlocker", "frames 60");
            Type(c_ary_strToSettings);
            Type("press SlicedButton Asset_Button_Advanced_Normal", "frames 30");

            string[] ary_strTexts = System.Array.ConvertAll(UnityEngine.GameObject.Find("TK2D/Parent Object/Menu Advanced Settings")
                .GetComponentsInChildren<TMPro.TextMeshPro>(), pText => pText.text);
            Assert.Contains("Advanced Settings", ary_strTexts);
            Assert.Contains("Notify me when a building is finished", ary_strTexts);
            Assert.Equal(7, System.Linq.Enumerable.Count(System.Linq.Enumerable.Distinct(ary_strTexts), strText => strText.StartsWith("Notify me when")));
            Assert.All(ary_strTexts, strText => Assert.DoesNotMatch("^(TextKey|\\w+_\\w+)$", strText));
        }

        [Fact]
        public void TheHelpButtonsHandTheAddressAndTheWebPageToTheirStandIns()
        {
            StartGame();
            Type("press TouchBlocker", "frames 60");
            Type(c_ary_strToSettings);

            string strHelp = Type("press SlicedButton Asset_Button_Help_Normal", "frames 30",
                "press SlicedButton Asset_Button_ContactSupport_Normal", "frames 10", "press SlicedButton Asset_Button_SupportWebsite_Normal", "frames 10");

            Assert.Contains("[Etcetera] e-mail to support@example.com \"Support request\": Town ", strHelp);
            Assert.Contains("Application.OpenURL: https://support.example.com/", strHelp);
        }

        // Job: the first start's purchase notice and the settings' Facebook button speak plain
        // words: no Facebook session opens (the stand-in), so the button's sign-in ends in the
        // sign-in cancelled notice and the button offers to connect again.
        [Fact]
        public void TheFirstStartsNoticeAndTheFacebookButtonReadInPlainWords()
        {
            StartGame();
            Type("press TouchBlocker", "frames 60");
            Assert.Contains("[Etcetera] alert \"Purchases\": The game is free to play.", m_pLog.ToString());
            Type(c_ary_strToSettings);

            string strOutput = Type("press SlicedButton Asset_Button_Facebook_Normal", "frames 60", "items");

            Assert.Equal("Connect to Facebook", Game.Menu_Settings.Get.GetText("Text_Facebook").GetText());
            Assert.Equal("Not Connected", RALREVAN.WB.Menu_FacebookSignInCancelled.Get.GetText("Title").GetText());
            Assert.Contains("TK2D/Parent Object/FacebookSignInCancelled/", strOutput);
        }

        [Fact]
        public void TheRestoredTheatersAdMenuShowsThatNoShowLoads()
        {
            StartGame();
            // The theater is restored (its cost paid, its second passed, a tap to finish), and
            // tapped.
            StartPastTheTutorial();
            Type(c_strTheater, "frames 10", "press Button Asset_ButtonUnlock", "frames 90");
            TimeManager.Get.AdvanceDebugTimeOffset(2);
            string strTheater = Type("frames 10", c_strTheater, "frames 10", c_strTheater, "frames 30", "items");

            // Its ad menu asks for a show; the ad stand-in has none, so the menu says so and offers
            // no play button.
            Assert.True(Menu_IncentivizedAds.Get.Showing);
            Assert.Contains("[GoogleMobileAds] load rewarded video for unit : no fill", strTheater);
            Assert.Matches("> [0-9]+ TK2D/Parent Object/Menu Incentived Ads/Scale Parent/Position Offset Parent/Position Parent/Button Asset_CloseButton_Normal\n", strTheater);
            Assert.DoesNotContain("Button Asset_PlayAdNormal", strTheater);
            Assert.Equal("No show right now", Menu_IncentivizedAds.Get.GetText("Title").GetText());
            Assert.Equal("There is no show to watch: come back later.", Menu_IncentivizedAds.Get.GetText("Detail").GetText());
        }

        [Fact]
        public void QuittingAfterARestoreSchedulesTheAwayNotice()
        {
            int iPort = StartNewPlayerOnline();

            // The next start restores the save; the player quits.
            StartGame(iPort);
            string strQuit = Type("frames 60", "press TouchBlocker", "frames 60", "quit");

            Assert.Contains("getGameState -> 0", m_pLog.ToString());
            Assert.Matches("\\[Etcetera\\] notification [0-9]+ in 86400 s: .* misses you", strQuit);
        }

        [Fact]
        public void AChangedTuningShowsItsNoticeAndPaysItsReward()
        {
            int iPort = StartNewPlayerOnline();
            long lHC = ResourceManager.Get.GetResourceCount("hc");

            // The program's next start reads a tuning whose second level asks 20 xp instead of 10:
            // its notice shows, and the player takes the reward.
            string strProgram = Path.Combine(m_strFolder, "Program");
            StartTests.CopyResources(strProgram, iPort);
            string strLevels = Path.Combine(strProgram, "src", "Resources", "InputFiles", "CSV", "UserLevels", "UserLevels_Packaged_Standard_001.csv");
            File.WriteAllText(strLevels, File.ReadAllText(strLevels).Replace("\n,2,10,", "\n,2,20,"));
            string strOutput = StartTests.RunProgram(strProgram, m_strFolder, "frames 300", "press TouchBlocker", "frames 150", "items",
                "press SlicedButton Asset_Button_TuningChange_OK_Normal", "frames 150", "items", "quit");
            string[] ary_strListings = strOutput.Split("> press TK2D/Parent Object/Menu XP Transition/");
            Assert.Equal(2, ary_strListings.Length);
            Assert.Matches("> [0-9]+ TK2D/Parent Object/Menu XP Transition/Scale Parent/Position Offset Parent/Position Parent/SlicedButton Asset_Button_TuningChange_OK_Normal\n", ary_strListings[0]);
            Assert.DoesNotContain("Menu XP Transition", ary_strListings[1].Substring(ary_strListings[1].IndexOf('\n')));
            Assert.DoesNotContain("Error:", strOutput);

            // The start after finds the reward (5 hc) in the wallet.
            StartGame(iPort);
            Assert.Equal(lHC + 5, ResourceManager.Get.GetResourceCount("hc"));
        }

        // A new player's first start against a server stand-in of the test's own, to the tap to
        // continue and the save after it; returns the server's port for the next start.
        private int StartNewPlayerOnline()
        {
            int iPort = GameServer::GameServer.Program.Start(0);
            m_bRealTime = true;
            StartGame(iPort);
            int iStart = m_pLog.GetStringBuilder().Length;
            Type("frames 60", "press TouchBlocker", "frames 150");
            WaitFor(() => LogSince(iStart).Contains("setGameState -> 0"));
            return iPort;
        }

        // The number that a listing gives the menu's item at that place among the menu's items,
        // in the order the menu made them.
        private static string Item(string strListing, string strMenu, int iPlace)
        {
            return Regex.Matches(strListing, "> ([0-9]+) TK2D/Parent Object/" + strMenu + "/")[iPlace].Groups[1].Value;
        }
    }
}
