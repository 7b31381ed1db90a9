/*
 * Converts between DateTime and whole seconds since the 1970 UTC epoch.
 */
using System;

namespace OkuLink.Utility
{
    static class UnixTime
    {
        private static readonly DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static long Now()
        {
            return FromDateTime(DateTime.UtcNow);
        }

        public static DateTime FromUnixTime(long unixTime)
        {
            return UNIX_EPOCH.AddSeconds(unixTime).ToLocalTime();
        }

        public static long FromDateTime(DateTime dateTime)
        {
            // ToUniversalTime treats an Unspecified DateTime as local, and the cast drops
            // fractions, so 1.9 s after the epoch gives 1.
            return (long)(dateTime.ToUniversalTime() - UNIX_EPOCH).TotalSeconds;
        }
    }

}
