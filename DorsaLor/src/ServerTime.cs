/*
 * Derives server time from the Unix time received at login plus the real time elapsed since then.
 * It also works out day numbers and the daily refresh moment from the current UTC clock and a
 * per-region refresh hour. Until SetLoginTime runs, elapsed time is measured from DateTime's
 * default value, so server-time results are meaningful only after it.
 */
using System;
using Facebook.Unity;
using DorsaLor;
using DorsaLor.Scripts;
using SimpleJSONExt;

public class ServerTime
{
    private static int m_Offset;
    private static DateTime m_LoginDate;
    private static long m_LoginUnixTime;
    public static readonly DateTime Jan1St1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    public static int GetCurrentUTCDay()
    {
        return (int) GetUTCDate().TotalSeconds() / (60 * 60 * 24);
    }

    public static int GetCurrentUTCRefreshDay()
    {
       return (int) GetUTCRefreshDate().TotalSeconds() / (60 * 60 * 24);
    }

    public static DateTime GetUTCRefreshDate()
    {
        DateTime date = GetUTCDate();

        int refreshHour = CommonParameters.GetTimingsInfo().GetRefreshHour(PlayerPrefsHelper.GetRegionPrefix());
        // Before the refresh hour the game day is still the previous one: with refresh hour 5,
        // 03:00 UTC maps to the day before.
        if (date.Hour >= refreshHour)
        {
            return date;
        }

        return date.AddDays(-1);
    }

    public static DateTime GetUTCDate()
    {
        return DateTime.UtcNow;
    }

    
    public static long GetSecondsToTheNextRefreshDay()
    {
        DateTime UTC = GetUTCDate();
        DateTime dayStart = GetNextDayRefreshDate();

        return (long) (dayStart - UTC).TotalSeconds;
    }

    public static DateTime GetNextDayRefreshDate()
    {
        int refreshHour = CommonParameters.GetTimingsInfo().GetRefreshHour(PlayerPrefsHelper.GetRegionPrefix());

        DateTime now = GetUTCDate();
        // Strips hours, minutes and seconds (milliseconds remain), then adds the refresh hour.
        // With hour 5 at 10:20, today's 05:00 has passed, so the next refresh is tomorrow at
        // 05:00.
        DateTime dayStart = now.AddMinutes(-now.Minute).AddHours(-now.Hour).AddSeconds(-now.Second)
            .AddHours(refreshHour);
        return dayStart > now ? dayStart : dayStart.AddDays(1);
    }

    public static long GetNextDayRefreshTime()
    {
        return GetNextDayRefreshDate().TotalSeconds();
    }
    
    public static int GetCurrentDay()
    {
        // Whole days since 1970: 172800 server seconds give day 2.
        return (int) (GetServerTime() / (60 * 60 * 24));
    }

    public static DateTime GetDateFromDay(int day)
    {
        return Jan1St1970.AddDays(day);
    }

    public static DateTime GetDateFromSeconds(long seconds)
    {
        return Jan1St1970.AddSeconds(seconds);
    }

    public static JSONClass GetTimeJson()
    {
        JSONClass time = new JSONClass();
        time["t"].AsLong = GetServerTime();
        return time;
    }

    public static void SetLoginTime(long time, int offset)
    {
        m_LoginUnixTime = time;
        m_LoginDate = DateTime.UtcNow;
        m_Offset = offset;
    }
    
    public static int GetServerTimeOffset()
    {
        return m_Offset;
    }

    public static int GetCurrentMonth()
    {
        return GetDateFromSeconds(GetServerTime()).Month;
    }
    
    public static long GetServerTime()
    {
        // Example: login time 1000 plus 30 s of local time since SetLoginTime gives 1030.
        return (long)(DateTime.UtcNow - m_LoginDate).TotalSeconds + m_LoginUnixTime;
    }
}
