/*
 * Static notification hooks called by the menu and the scheduler component; each call returns
 * without doing any work.
 */
using UnityEngine;

public static class NotificationManager {
	private static void CancelAllPendingNotifications() {
	}
	
	private static void ScheduleNotification(int hours, string message) {
	}

	public static void RequestPermission() {
	}

	public static void ScheduleAllNotifications() {
	}
}
