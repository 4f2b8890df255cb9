using System.Text.RegularExpressions;
using Xunit;

namespace Tests.Visit
{
    /// <summary>
    /// Two players through the start program against one server stand-in: the first restores its
    /// auction house, is refused a sale of nothing, puts up a sale and trashes it, puts up another
    /// and advertises it from its edit menu; the second restores its newsstand, picks the sale,
    /// visits the seller's town, buys from its storefront and goes home; the first collects the
    /// coins. A new town holds 1000 coins and 5 lumber; a restore costs 1 coin, a sale puts up half
    /// the lumber at 10 coins each, and trashing it costs 5 coins and gives the lumber back.
    /// </summary>
    public class VisitTests : TownsTest
    {
        // The landmarks' world positions on the map (the auction house, the newsstand).
        private const string AuctionHouse = "tap 384 392";
        private const string Newsstand = "tap 512 456";
        private const string FirstGood = "press TK2D/Parent Object/Menu PlayerMarket CreateSale/Scale Parent/Position Offset Parent/Position Parent/ScrollableMenu/ScrollableArea ScrollableArea/Background";

        [Fact]
        public void ASecondUserVisitsTheFirstOnesTownAndBuysItsOffering()
        {
            // The seller: restore the auction house (tap, invest, tap when done), open its
            // storefront and pick the first slot; the greyed create button takes no sale of nothing
            // (the touch goes on to the town, which closes the menus). Then tap the auction house
            // again, pick the slot and the first good, leave the ad out and put it up; open the sale's edit menu
            // and trash it; put it up again and advertise it from its edit menu.
            string strSeller = RunProgram("A", [.. NewTown,
                AuctionHouse, "frames 10", "press Button Asset_ButtonUnlock", "frames 90", AuctionHouse, "frames 10", AuctionHouse, "frames 10",
                Storefront, "frames 10", "press SlicedButton Asset_Button_CreateSale", "frames 10",
                AuctionHouse, "frames 10", Storefront, "frames 10", FirstGood, "frames 5", "press SlicedButton Asset_Button_Advertise", "press SlicedButton Asset_Button_CreateSale", "frames 30",
                Storefront, "frames 10", "press Button Button_Trash_Normal", "frames 30",
                Storefront, "frames 10", FirstGood, "frames 5", "press SlicedButton Asset_Button_Advertise", "press SlicedButton Asset_Button_CreateSale", "frames 30",
                Storefront, "frames 10", "press Button Asset_Button_Advertise", "frames 30"]);
            Assert.Equal(2, Regex.Matches(strSeller, "addOffering -> 0").Count);
            Assert.Matches("addOffering[\\s\\S]*cancelOffering -> 0[\\s\\S]*addOffering[\\s\\S]*createAdForOffering -> 0", strSeller);
            Assert.Equal(new long[] { 994, 3 }, new[] { Count("A", "sc"), Count("A", "Lumber") });

            // The buyer: restore the newsstand, pick the listing, visit, buy from the storefront
            // that opens on arrival, then go home.
            string strBuyer = RunProgram("B", [.. NewTown,
                Newsstand, "frames 10", "press Button Asset_ButtonUnlock", "frames 90", Newsstand, "frames 10", Newsstand, "frames 30",
                "press SlicedButton Asset_Listing_Entry", "frames 150",
                Storefront, "frames 30",
                "press Button Asset_Home_Normal", "frames 120"]);
            Assert.Matches("queryRandomAds -> 0[\\s\\S]*getTownInfo -> 0[\\s\\S]*buyOffering -> 0[\\s\\S]*getGameState -> 0", strBuyer);
            Assert.Equal(new long[] { 979, 7 }, new[] { Count("B", "sc"), Count("B", "Lumber") });

            // The seller, on its next start, pans the view from the newsstand back, taps its
            // auction house and collects the sold sale.
            Assert.Contains("collectPurchasedOffering -> 0", RunProgram("A", [.. StartOnTheNewsstand,
                AuctionHouse, "frames 10", Storefront, "frames 60"]));
            Assert.Equal(new long[] { 1014, 3 }, new[] { Count("A", "sc"), Count("A", "Lumber") });
        }
    }
}
