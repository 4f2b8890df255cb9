using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests.Visit
{
    /// <summary>
    /// The newsstand's spreads, one sale each, against one server stand-in: three towns put up a
    /// sale each; a fourth restores its newsstand, turns its pages with a touch held across them and
    /// visits the seller of the last spread's sale, buys it and goes home. A new town holds 1000
    /// coins and 5 lumber; a restore costs 1 coin and a sale is 2 lumber for 20 coins.
    /// </summary>
    public class NewsstandTests : TownsTest
    {
        // A touch held across the left page, leftwards (the next spread) or rightwards (back).
        private const string Forward = "hold 320 360 -200 0";
        private const string Back = "hold 320 360 200 0";
        // A touch that barely moves turns no page.
        private const string Short = "hold 320 360 -4 0";
        private const string Texts = "texts Menu PlayerMarket Listings";

        [Fact]
        public void ABuyerTurnsTheNewsstandsPagesToALaterSaleAndBuysIt()
        {
            foreach (string strSeller in new[] { "A", "B", "C" })
                Assert.Contains("addOffering -> 0", RunProgram(strSeller, [.. NewTown, .. PutUpASale]));

            // A short touch leaves pages 1 and 2; on to 3 and 4, back to 1 and 2, on to 5 and 6 and
            // past them (they stay); then the last spread's seller is visited and its storefront,
            // open on arrival, sells.
            Assert.Contains("buyOffering -> 0", RunProgram("D", [.. NewTown, .. RestoreTheNewsstand,
                Short, Texts, Forward, Texts, Back, Texts, Forward, Forward, Forward, Texts,
                "press SlicedButton Asset_Listing_Entry", "frames 150", Storefront, "frames 30", "press Button Asset_Home_Normal", "frames 120"]));
            Assert.Equal("1 2 3 4 1 2 5 6", string.Join(" ", Regex.Matches(m_strOutput, "NumberBackground/Font_Default: ([0-9]+)").Select(pMatch => pMatch.Groups[1].Value)));
            Assert.Equal(4, Regex.Matches(m_strOutput, "Listing_Entry/Font_Default: Lumber").Count);
            Assert.Equal(new long[] { 979, 7 }, new[] { Count("D", "sc"), Count("D", "Lumber") });
        }
    }
}
