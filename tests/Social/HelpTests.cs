using Tests.WB;
using Xunit;

namespace Tests.Social
{
    /// <summary>
    /// Help on a house order, two players through the start program on one server: the first asks
    /// for help with its new house's order, the second helps on a visit (paying the good's hard
    /// currency price), the first taps the helped house and so thanks the helper, and the helper
    /// reads the thank-you in the inbox of its mailbox.
    /// </summary>
    public class HelpTests : Tests.Visit.TownsTest
    {
        // The house placed from the vault on (12, 4), and the mailbox landmark on (20, 18).
        private const string House = "tap 896 264";
        private const string Mailbox = "tap 704 616";

        [Fact]
        public void AHelperOnAVisitFillsAnAskedOrderAndReadsTheThankYouInTheInbox()
        {
            // The first puts up a sale for the second to find, places a house from the vault,
            // hurries its building, opens its order, the order's good and asks for help with it.
            Assert.Contains("createHelpTask -> 0", RunProgram("A", [.. NewTown, .. PutUpASale, "press SlicedButton Asset_Button_Close_Normal", "frames 10",
                CityJobsTests.Vault, "frames 30", CityJobsTests.FirstCard, CityJobsTests.Cell_14_6, "frames 5", CityJobsTests.Confirm, "frames 30",
                House, "frames 30", "press Menu Context Building Hurry/Scale Parent/Position Offset Parent/Position Parent/Timer Bar/ButtonWithCost/Button_Parent/Button Asset_Button_Normal", "frames 60",
                House, "frames 60", House, "frames 30", "press Button Wheat_Icon", "frames 10", "press SlicedButton Asset_Button_RequestHelp_Normal", "frames 60"]));

            // The second invests in its mailbox, visits the first, taps the house and helps with
            // the order, paying for the good it doesn't have.
            Assert.Contains("completeHelpTask -> 0", RunProgram("B", [.. NewTown, Mailbox, "frames 10", "press Button Asset_ButtonUnlock", "frames 60", .. VisitTheSeller,
                House, "frames 30", "press Menu Context Building Social Help Upgrade/Scale Parent/Position Offset Parent/Position Parent/Button Button_Upgrade_Normal", "frames 30",
                "press Menu Not Enough Resources/Scale Parent/Position Offset Parent/Position Parent/ButtonWithCost/Button_Parent/Button Asset_Button_Normal", "frames 60"]));
            // The help's Wheat cost the helper 1 of its 10 hc.
            Assert.Equal(9, Count("B", "hc"));

            // The first, on its next start, pans the view from the newsstand back, finds the help
            // done and taps the house: a thank-you goes to the helper.
            Assert.Contains("sendMessage -> 0", RunProgram("A", [.. StartOnTheNewsstand, House, "frames 60"]));

            // The helper, on its next start, pans the view from the auction house back, finds its
            // hc as the help left them, takes the message in and finishes its mailbox, whose
            // unread-mail bubble opens the inbox; it reads the thank-you and deletes it.
            string strLog = RunProgram("B", [.. StartOnTheAuctionHouse, Mailbox, "frames 60", "press Button Bubble_Mail", "frames 60",
                "press TK2D/Parent Object/Menu Inbox/Scale Parent/Position Offset Parent/Position Parent/ScrollableMenu/ScrollableArea ScrollableArea/Background", "frames 30",
                "texts TK2D/Parent Object/Menu Inbox Message",
                "press Menu Inbox Message/Scale Parent/Position Offset Parent/Position Parent/SlicedButton Button_Trash_Normal", "frames 30",
                "press TK2D/Parent Object/Menu Inbox/Scale Parent/Position Offset Parent/Position Parent/ScrollableMenu/ScrollableArea ScrollableArea/Background", "frames 30", "items"]);
            Assert.Contains("getMessages -> 0", strLog);
            // The note thanks the reader's town (the helper's, My Town as every new town), whose
            // name fills it; the sender's name stands apart.
            Assert.Contains("/Position Parent/Font_Default: A town thanks My Town for helping with an order.", m_strOutput);
            Assert.True(m_strOutput.Contains("> press TK2D/Parent Object/Menu Inbox Message/Scale Parent/Position Offset Parent/Position Parent/SlicedButton Button_Trash_Normal"), m_strOutput);
            // The trashed message's entry left the open inbox: a press where it stood opens nothing.
            Assert.DoesNotContain("Menu Inbox Message/", m_strOutput.Substring(m_strOutput.LastIndexOf("> press ")));
            Assert.Equal(9, Count("B", "hc"));
        }
    }
}
