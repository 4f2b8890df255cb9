using System;
using Xunit;

namespace Tests.Base
{
    public class LocalClockTests
    {
        // A test starts at local noon (the assembly's LocalNoon), in the zone that the game reads
        // for its local day as well as in DateTime.Now.
        [Fact]
        public void ATestStartsAtLocalNoon()
        {
            DateTime pNow = DateTime.Now;
            Assert.InRange(pNow.Hour, 12, 13);
            Assert.Equal(TimeZoneInfo.Local.GetUtcOffset(pNow), TimeZone.CurrentTimeZone.GetUtcOffset(pNow));
        }
    }
}
