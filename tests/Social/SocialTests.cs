using Xunit;

namespace Tests.Social
{
    /// <summary>
    /// The social menu and the town-info menus, two players through the start program on one
    /// server: the second visits the first from its sale's listing, looks at its town info, makes
    /// it a favourite, then finds it in the social menu's friends beside the computer-run town and
    /// visits both from there; the first finds the second among its visitors and its followers.
    /// </summary>
    public class SocialTests : Tests.Visit.TownsTest
    {
        private const string Social = "press SlicedButton Asset_Button_Social_Normal";
        private const string TheList = "TK2D/Parent Object/Menu Social/Scale Parent/Position Offset Parent/Position Parent/ScrollableMenu/ScrollableArea ScrollableArea/Background";
        private const string CloseSocial = "press Button Asset_SocialCloseNormal";
        private const string Home = "press Button Asset_Home_Normal";
        private const string MainMenu = "press Button Asset_Button_MainMenu_Normal";
        private const string House = "tap 896 264";

        [Fact]
        public void TheSocialMenuListsTheComputerRunTownAFavouriteVisitorsAndFollowersAndVisitsThem()
        {
            // The first town puts up a sale for the second to find, asks for help with the order
            // of a house placed from the vault on (12, 4) (built at once, for hard currency), and
            // opens its own town info from the level bar, on both tabs.
            string strFirst = RunProgram("A", [.. NewTown, .. PutUpASale, "press SlicedButton Asset_Button_Close_Normal", "frames 10",
                Tests.WB.CityJobsTests.Vault, "frames 30", Tests.WB.CityJobsTests.FirstCard, Tests.WB.CityJobsTests.Cell_14_6, "frames 5", Tests.WB.CityJobsTests.Confirm, "frames 30",
                House, "frames 30", "press Menu Context Building Hurry/Scale Parent/Position Offset Parent/Position Parent/Timer Bar/ButtonWithCost/Button_Parent/Button Asset_Button_Normal", "frames 60",
                House, "frames 60", House, "frames 30", "press Button Wheat_Icon", "frames 10", "press SlicedButton Asset_Button_RequestHelp_Normal", "frames 60",
                "press TK2D/Parent Object/HUD/Scale Parent/Position Offset Parent/Position Parent/SlicedButton Button_Normal", "frames 30",
                "press Button Asset_Button_Tab_TownInfo", "frames 10"]);
            Assert.Contains("createHelpTask -> 0", strFirst);
            Assert.Contains("getNumRecentVisitors -> 0", strFirst);
            Assert.Contains("> press TK2D/Parent Object/View Visitor/Scale Parent/Position Offset Parent/Position Parent/Button Asset_Button_Tab_TownInfo", m_strOutput);

            // The second visits it, opens its town info from the visiting HUD's picture, makes it
            // a favourite, likes it and goes home. In the social menu's friends, the computer-run
            // town comes first and the favourite, flagged as asking for help, after it: a drag
            // scrolls the list to the favourite, a tap visits it; back home, a tap on the first
            // entry visits the computer-run town, whose town info opens too.
            string strSecond = RunProgram("B", [.. NewTown, .. VisitTheSeller,
                "press TK2D/Parent Object/Visiting HUD/Scale Parent/Position Offset Parent/Position Parent/SlicedButton Button_Normal", "frames 30",
                "press Button Asset_Button_Tab_TownInfo", "frames 10", "press TK2D/Parent Object/View Visitee/SlicedButton Button_Normal", "frames 10",
                "press Button Asset_FavoriteButtonNormal", "frames 10", "press Button Asset_LikeButtonNormal", "frames 30", Home, "frames 150",
                MainMenu, "frames 30", Social, "frames 60", "drag " + TheList + " -400 0", "frames 30", "press " + TheList, "frames 150", CloseSocial, "frames 10", Home, "frames 150",
                MainMenu, "frames 30", Social, "frames 60", "press " + TheList, "frames 150", CloseSocial, "frames 10",
                "press TK2D/Parent Object/Visiting HUD/Scale Parent/Position Offset Parent/Position Parent/SlicedButton Button_Normal", "frames 30",
                "press TK2D/Parent Object/View NPC/SlicedButton Button_Normal", "frames 10", Home, "frames 150"]);
            Assert.Matches("getTownInfo -> 0[\\s\\S]*setFavorite -> 0[\\s\\S]*likeUser -> 0[\\s\\S]*getFavorites -> 0[\\s\\S]*getTownInfo -> 0[\\s\\S]*getLikes_NPC -> 0[\\s\\S]*getGameState -> 0", strSecond);
            Assert.Contains("> press TK2D/Parent Object/View Visitee/Scale Parent/Position Offset Parent/Position Parent/Button Asset_Button_Tab_TownInfo", m_strOutput);
            Assert.Contains("> press TK2D/Parent Object/View NPC/SlicedButton Button_Normal", m_strOutput);

            // The first, on its next start, finds the second in its guestbook (the first tab) and
            // visits it; there the social menu opens again, and its followers (the second tab, by
            // its number: a visited town's bubbles aren't listed) hold the second too.
            string strThird = RunProgram("A", [.. Start,
                MainMenu, "frames 30", Social, "frames 60", "press SlicedButton Asset_Button_Tab_Social_Normal", "frames 60", "press " + TheList, "frames 150",
                "items", "press 9", "frames 60", "press " + TheList, "frames 150"]);
            Assert.Matches("getVisitors -> 0[\\s\\S]*getTownInfo -> 0[\\s\\S]*getFollowers -> 0[\\s\\S]*getTownInfo -> 0", strThird);
        }
    }
}
