using Notifications;
using UnityEngine;

/// <summary>
/// The phone's local notifications. At start the ones already scheduled are cleared (the player
/// is back); after a match the player is asked once to allow notifications.
/// </summary>
public static class IxvotraNotifications
{
    /// <summary>
    /// Named by StringBuffer.m_IxvotraNotifications in this order.
    /// </summary>
    public enum IxvotraNotificationType
    {
        PlanetWaiting,
        PlanetAlmostDestroyed,
        FullMines,
        ResearchComplete,
        LeagueUpdate,
        Task,
        BuildingIsReady
    }

    private const string c_OfferedKey = "notifications_offered";

    private static bool m_Inited;

    public static void InitNotifications()
    {
        LocalNotifications.CancelAll();
        m_Inited = true;
    }

    /// <summary>
    /// Asks for permission unless it was asked before or is already given.
    /// </summary>
    public static void TryToOfferNotifications()
    {
        if (!m_Inited || LocalNotifications.IsPermitted || PlayerPrefs.GetInt(c_OfferedKey, 0) != 0)
        {
            return;
        }
        PlayerPrefs.SetInt(c_OfferedKey, 1);
        LocalNotifications.RequestPermission(granted => Debug.Log("Notifications permitted: " + granted));
    }
}
