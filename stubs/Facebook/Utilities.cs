// Stands in for the Facebook SDK for Unity (Facebook.Unity.Utilities): the only member the game
// calls, TotalSeconds, as an extension and as a static call.
using System;

namespace Facebook.Unity
{
    public static class Utilities
    {
        private static readonly DateTime s_Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Whole seconds from 1970-01-01 00:00 UTC to the date, read as UTC (the callers pass UTC
        /// dates). Example: 1970-01-02 00:00:30 gives 86430.
        /// </summary>
        public static long TotalSeconds(this DateTime dateTime)
        {
            return (long)(dateTime - s_Epoch).TotalSeconds;
        }
    }
}
