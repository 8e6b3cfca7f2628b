using System;
using System.Reflection;
using JSD100MALib.Model;
using Xunit;

namespace JSD100MA.Tests
{
    /// <summary>
    /// Tests that switch the process's local time zone run apart from all others.
    /// </summary>
    [CollectionDefinition("Local time zone", DisableParallelization = true)]
    public class LocalTimeZoneCollection
    {
    }

    /// <summary>
    /// The unit's time zone as the PC's zone gives it and as the unit's reply sets it. Mono takes the
    /// PC's zone from TZ, read again once its cached zones are dropped.
    /// </summary>
    [Collection("Local time zone")]
    public class UnitTimeZoneTests
    {
        private static UnitTimeZone PcZone(string zone)
        {
            string old = Environment.GetEnvironmentVariable("TZ");
            try
            {
                SetLocalZone(zone);
                return new UnitTimeZone();
            }
            finally
            {
                SetLocalZone(old);
            }
        }

        private static void SetLocalZone(string zone)
        {
            Environment.SetEnvironmentVariable("TZ", zone);
            TimeZoneInfo.ClearCachedData();
            typeof(TimeZone).GetMethod("ResetTimeZone", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
        }

        [Fact]
        public void PcZoneWithNoDaylightNameIsTaken()
        {
            UnitTimeZone tz = PcZone("UTC");

            Assert.Equal("", tz.DstNameTimeZone);
        }

        [Fact]
        public void PcZoneSendsItsOffsetInSecondsAndItsDaylightFlag()
        {
            // Marquesas: UTC-09:30 all year.
            UnitTimeZone tz = PcZone("Pacific/Marquesas");

            Assert.Equal("-34200", tz.GetTimeZoneCmdArgs().Split('\t')[0]);
            Assert.Equal("0", tz.DaylightSavingsObservedString);
        }

        [Fact]
        public void OffsetReadFromTheUnitIsTheOneSent()
        {
            UnitTimeZone tz = new UnitTimeZone("1", "00", "CET", "CEST", false);

            tz.SetTimeZoneSeconds(-12600);

            Assert.Equal("-12600", tz.GetTimeZoneCmdArgs().Split('\t')[0]);
        }
    }
}
