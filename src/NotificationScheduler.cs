/*
 * Survives scene loads and calls ScheduleAllNotifications whenever the application pauses or
 * resumes.
 */
using UnityEngine;

public class NotificationScheduler : MonoBehaviour {
	// Use this for initialization
	void Start () {
		DontDestroyOnLoad(this);
	}

	private void OnApplicationPause(bool value) {
		NotificationManager.ScheduleAllNotifications();
    }
}
