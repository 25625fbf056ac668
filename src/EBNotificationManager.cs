using System;
using System.Collections.Generic;
using Oblebex;

/// <summary>
/// A device's notification service that EBNotificationManager hands its calls to.
/// </summary>
public abstract class EBNotificationEndpoint
{
	public abstract void Schedule(int id, DateTime fireTime, string title, string text);
	public abstract void CancelAll();
	public abstract void ClearDelivered();
	public abstract void RequestPermission(Action<bool> onDone);
}

/// <summary>
/// The game's local notifications by id, handed to every endpoint added.
/// </summary>
public class EBNotificationManager
{
	public const string Title = "Time to ride!";

	/// <summary>
	/// Text of each notification id: 0 next quest ready, 1 free gift ready, 2 come back soon,
	/// 3 and 4 the three-day and seven-day reminders.
	/// </summary>
	static readonly string[] Texts = {
		"A new quest is ready for you!",
		"Your free gift is ready to collect!",
		"Your bike is waiting. Come back for a ride!",
		"It's been a few days. Hop on and beat your best distance!",
		"Your riders miss you! Come back and ride.",
	};

	private List<EBNotificationEndpoint> endpoints = new List<EBNotificationEndpoint>();

	public void AddEndpoint(EBNotificationEndpoint endpoint)
	{
		if (endpoint != null && !endpoints.Contains(endpoint)) {
			endpoints.Add(endpoint);
		}
	}

	public void ScheduleLocalNotification(int id, DateTime fireTime)
	{
		string text = Texts[id];
		foreach (EBNotificationEndpoint endpoint in endpoints) {
			endpoint.Schedule(id, fireTime, Title, text);
		}
	}

	public void CancelAllNotifications()
	{
		foreach (EBNotificationEndpoint endpoint in endpoints) {
			endpoint.CancelAll();
		}
	}

	public void ClearNotifications()
	{
		foreach (EBNotificationEndpoint endpoint in endpoints) {
			endpoint.ClearDelivered();
			endpoint.CancelAll();
		}
	}

	/// <summary>
	/// Asks the player to allow notifications; a yes is logged to analytics.
	/// </summary>
	public void RequestNotificationsPermission()
	{
		foreach (EBNotificationEndpoint endpoint in endpoints) {
			endpoint.RequestPermission((granted) => {
				if (granted) { MULFlurry.LogEvent(EBFlurry.k_EventName_NotificiationPermissionEnabled); }
			});
		}
	}
}
