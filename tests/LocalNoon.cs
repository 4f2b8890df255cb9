using System;
using System.Reflection;
using Xunit.Sdk;

namespace Tests
{
    /// <summary>
    /// Each test starts at noon on the local clock, whatever the hour of the machine: before it
    /// runs, the time zone (TZ, which the start programs it runs inherit) is the whole-hour zone
    /// in which the hour now is 12, so that a town's local day (its daily purse and roll) begins
    /// about eleven hours before midnight, clear of the clock moves of a test; after it, the
    /// machine's zone again.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Method)]
    public sealed class LocalNoonAttribute : BeforeAfterTestAttribute
    {
        private string m_strTimeZone;

        public override void Before(MethodInfo pMethodUnderTest)
        {
            m_strTimeZone = Environment.GetEnvironmentVariable("TZ");
            // Hours east of UTC, -11 to 12; Etc/GMT-N lies N hours east (the sign is POSIX's).
            int iOffset = 12 - DateTime.UtcNow.Hour;
            SetTimeZone("Etc/GMT" + (iOffset > 0 ? "-" : "+") + Math.Abs(iOffset));
        }

        public override void After(MethodInfo pMethodUnderTest)
        {
            SetTimeZone(m_strTimeZone);
        }

        // The process reads TZ again once the cached zone is cleared (DateTime.Now and
        // TimeZone.CurrentTimeZone both).
        private static void SetTimeZone(string strTimeZone)
        {
            Environment.SetEnvironmentVariable("TZ", strTimeZone);
            TimeZoneInfo.ClearCachedData();
        }
    }
}
