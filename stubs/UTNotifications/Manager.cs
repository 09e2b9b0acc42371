// Stand-in for the UTNotifications library (namespace UTNotifications), not the real library: nothing is posted; the manager keeps what it is given so a test can read it.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UTNotifications
{
	public class Manager
	{
		public class Scheduled
		{
			public DateTime firstTrigger;
			public int intervalSeconds;
			public string title;
			public string text;
			public int id;
		}

		static Manager instance;
		public bool Initialized;
		public bool Enabled;
		public bool PushEnabled;
		public int Badge;
		public readonly List<Scheduled> Notifications = new List<Scheduled>();

		static Manager()
		{
			EngineLoop.OnReset += () => instance = null;
		}

		public static Manager Instance
		{
			get { return instance ?? (instance = new Manager()); }
		}

		/// <summary>
		/// Sets only the flag and returns true whatever the arguments, in this stub; the real
		/// Initialize sets up the platform's notification services.
		/// </summary>
		public bool Initialize(bool willHandleReceivedNotifications, int startId, bool incrementalId)
		{
			Initialized = true;
			return true;
		}

		public void SetBadge(int badgeNumber)
		{
			Badge = badgeNumber;
		}

		public void SetNotificationsEnabled(bool enabled)
		{
			Enabled = enabled;
		}

		public void SetPushNotificationsEnabled(bool enabled)
		{
			PushEnabled = enabled;
		}

		public bool NotificationsEnabled()
		{
			return Enabled;
		}

		public void CancelAllNotifications()
		{
			Notifications.Clear();
		}

		public void CancelNotification(int id)
		{
			Notifications.RemoveAll(n => n.id == id);
		}

		public void ScheduleNotificationRepeating(DateTime triggerDateTime, int intervalSeconds, string title, string text, int id)
		{
			CancelNotification(id);
			Notifications.Add(new Scheduled { firstTrigger = triggerDateTime, intervalSeconds = intervalSeconds, title = title, text = text, id = id });
		}
	}
}
