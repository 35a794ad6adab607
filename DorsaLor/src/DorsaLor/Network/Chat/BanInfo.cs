/*
 * Holds one ban record: the start converted from server seconds to local time, its duration, an
 * end time equal to the start plus the duration in seconds, and the reason and admin name.
 */
using System;

namespace DorsaLor.Network.Chat
{
    public class BanInfo
    {
        public string  Reason;
        public DateTime    DateBaned;
        public int     Duration;
        public DateTime    DateBanEnded;
        public string  AdminName;

        public BanInfo(long date, int duration, string reason, string adminName)
        {
            Reason          = reason;
            Duration        = duration;
            DateBaned       = ServerTime.GetDateFromSeconds(date).ToLocalTime();
            DateBanEnded    = DateBaned.AddSeconds(duration);
            AdminName       = adminName;
        }
    }
}
