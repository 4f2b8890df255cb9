using Xunit;
using Xunit.Abstractions;
using ResourceManager = RALREVAN.ResourceManager;

namespace Tests.Social
{
    /// <summary>
    /// A gift in the inbox of the restored mailbox landmark, in the start program's scene, the gift
    /// added with the developer command line's `msg self`: the message shows it and a Claim button,
    /// whose press pays it (its xp shown by the HUD's level bar) and leaves Close and Trash; a gift
    /// kept in the save brings the mailbox's bubble back at the next start and at home.
    /// </summary>
    public class InboxTests : Tests.WB.GameTest
    {
        private const string Mailbox = "tap 704 616";
        private const string Message = "TK2D/Parent Object/Menu Inbox Message";
        private const string LevelBar = "texts LevelBar_Root";
        private const string Entry = "press TK2D/Parent Object/Menu Inbox/Scale Parent/Position Offset Parent/Position Parent/ScrollableMenu/ScrollableArea ScrollableArea/Background";

        public InboxTests(ITestOutputHelper pOutput) : base(pOutput)
        {
            m_bCommandLine = true;
        }

        [Fact]
        public void AGiftOfTheComputerRunTownIsClaimedFromTheInbox()
        {
            // The mailbox on (20, 18) invested in and, a few seconds later, finished with a tap;
            // the computer-run town's thank-you brings 5 sc and 4 xp, and the mailbox's bubble opens
            // the inbox on it. The new town's level bar reads its 0 xp and the 10 still to go.
            StartGame();
            StartPastTheTutorial();
            Type(Mailbox, "frames 10", "press Button Asset_ButtonUnlock", "frames 60", "command msg self ThankYouNote_1 5sc,4xp 0 NPC");
            Later(5);
            Type(Mailbox, "frames 60", "press Button Bubble_Mail", "frames 60", Entry, "frames 30");
            long lSC = ResourceManager.Get.GetResourceCount("sc");
            Assert.Matches("Position Parent/Font_Default: Claim[\\s\\S]*ResourceCostList/Root Offset/Font_Default: 5\n", Type("texts " + Message));
            Assert.Matches("LevelBar_Root/Font_Default: 0\n[\\s\\S]*LevelBar_Root/Font_Default: 10\n", Type(LevelBar));

            // Claim pays the gift, whose xp the level bar counts to (4 xp, 6 to go); the message
            // then offers Close and Trash.
            Type("press Menu Inbox Message/Scale Parent/Position Offset Parent/Position Parent/SlicedButton Asset_Button_Close_Normal", "frames 60");
            Assert.Equal(lSC + 5, ResourceManager.Get.GetResourceCount("sc"));
            Assert.Matches("LevelBar_Root/Font_Default: 4\n[\\s\\S]*LevelBar_Root/Font_Default: 6\n", Type(LevelBar));
            Assert.Contains("Position Parent/Font_Default: Close\n", Type("texts " + Message));
            Assert.Contains(Message + "/Scale Parent/Position Offset Parent/Position Parent/SlicedButton Button_Trash_Normal\n", Type("items"));

            // Trashed, it leaves the inbox; a message of a context the messages table doesn't hold,
            // opened from the inbox opened anew, reads the table's Default texts.
            Type("press Menu Inbox Message/Scale Parent/Position Offset Parent/Position Parent/SlicedButton Button_Trash_Normal", "frames 30",
                 "command msg self Hello", "frames 30", "press Menu Inbox/Scale Parent/Position Offset Parent/Position Parent/SlicedButton Asset_Button_Close_Normal", "frames 30",
                 "press Button Bubble_Mail", "frames 60", Entry, "frames 30");
            Assert.Matches("Position Parent/Font_Default: A message\n[\\s\\S]*Position Parent/Font_Default: A message for ", Type("texts " + Message));
            Assert.DoesNotContain("Error:", m_pLog.ToString());
        }

        // Job: mail kept in the save shows the mailbox's bubble and the HUD's unread-mail event on
        // the next start (online, on a server stand-in of the test's own) and on coming home from
        // the computer-run town, whose own mailbox shows none; the bubble opens the inbox, and the
        // gift read, claimed and trashed takes both away.
        [Fact]
        public void MailKeptInTheSaveShowsTheMailboxsBubbleOnTheNextStartAndAtHome()
        {
            Tests.Visit.TownsTest.LoadServer(nameof(InboxTests), out int iPort);
            StartGame(iPort);
            m_bRealTime = true;
            Type("frames 300", "press TouchBlocker");
            WaitFor(() => UnityEngine.GameObject.Find("Director User Input Waiting") != null, 2000);
            Type(Tests.WB.CityJobsTests.SkipTutorial);
            UnityEngine.Vector2 vMailbox = RALREVAN.WB.GameUtility.GetWorldObjectCenterGridPosition(RALREVAN.WB.WorldObjectOrganizer.Get.GetLandmarkBuilding("Mailbox"));
            WaitUntilAlone(vMailbox);
            Type(Mailbox, "frames 10", "press Button Asset_ButtonUnlock", "frames 60");
            Later(5);
            WaitUntilAlone(vMailbox);
            Type(Mailbox, "frames 60", "command msg self ThankYouNote_1 2sc 0 NPC");
            // The save that took the inbox has been answered.
            int[] ary_iFramesSinceRequest = (int[])typeof(RALREVAN.GameSaver).GetField("m_ary_iFramesSinceLastRequestedSaveByContext", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(RALREVAN.GameSaver.Get);
            WaitFor(() => ary_iFramesSinceRequest[RALREVAN.WB.SaveGameContexts_WB.Get.Social] < 0 && RALREVAN.GameSaver.Get.CanSaveRightNow());

            StartGame(iPort);
            Type("frames 60", "press TouchBlocker");
            WaitFor(() => UnityEngine.GameObject.Find("Button HUDEvent_UnreadMail") != null);
            Assert.Contains("/Button Bubble_Mail\n", Type("items"));

            Type("press Button Asset_Button_MainMenu_Normal", "frames 30", "press SlicedButton Asset_Button_Social_Normal", "frames 60",
                 "press TK2D/Parent Object/Menu Social/Scale Parent/Position Offset Parent/Position Parent/ScrollableMenu/ScrollableArea ScrollableArea/Background");
            WaitFor(() => RALREVAN.WB.GameLogic.Get.IsInNPCWorld() && Game.HUD_Visiting.Get.Showing && !Game.Menu_Loading.Get.Showing, 2000);
            Assert.DoesNotContain("Bubble_Mail", Type("items"));
            Type("press Button Asset_SocialCloseNormal", "frames 10", "press Button Asset_Home_Normal");
            WaitFor(() => RALREVAN.WB.GameLogic.Get.IsInHomeWorld() && Game.HUD.Get.Showing && !Game.Menu_Loading.Get.Showing && UnityEngine.GameObject.Find("Button HUDEvent_UnreadMail") != null, 2000);
            Assert.Contains("/Button Bubble_Mail\n", Type("items"));

            Type("press Button Bubble_Mail", "frames 60", Entry, "frames 30",
                 "press Menu Inbox Message/Scale Parent/Position Offset Parent/Position Parent/SlicedButton Asset_Button_Close_Normal", "frames 60",
                 "press Menu Inbox Message/Scale Parent/Position Offset Parent/Position Parent/SlicedButton Button_Trash_Normal", "frames 30",
                 "press Menu Inbox/Scale Parent/Position Offset Parent/Position Parent/SlicedButton Asset_Button_Close_Normal");
            WaitFor(() => UnityEngine.GameObject.Find("Button HUDEvent_UnreadMail") == null);
            Assert.Empty(RALREVAN.WB.SocialMessageManager.Get.Messages);
            Assert.DoesNotContain("Bubble_Mail", Type("items"));
            Assert.DoesNotContain("Error:", m_pLog.ToString());
        }
    }
}
