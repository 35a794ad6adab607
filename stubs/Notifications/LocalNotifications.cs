// Stands in for the phone's local-notification service (the permission prompt and the scheduled
// notifications of iOS/Android). There is no device here: permission is never granted, and
// nothing is ever scheduled or shown.
using System;

namespace Notifications
{
	public static class LocalNotifications
	{
		public static bool IsPermitted
		{
			get { return false; }
		}

		public static void RequestPermission(Action<bool> onAnswer)
		{
			if (onAnswer != null)
				onAnswer(false);
		}

		public static void CancelAll()
		{
		}
	}
}
