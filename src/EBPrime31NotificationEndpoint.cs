/*
 * Forwards each EBNotificationEndpoint call unchanged to the plug-in's static LocalNotifications
 * class, keeping no state of its own.
 */
using System;
using Prime31;

/// <summary>
/// Notification endpoint on the device's local notifications plug-in.
/// </summary>
public class EBPrime31NotificationEndpoint : EBNotificationEndpoint
{
	public override void Schedule(int id, DateTime fireTime, string title, string text)
	{
		LocalNotifications.Schedule(id, fireTime, title, text);
	}

	public override void CancelAll()
	{
		LocalNotifications.CancelAll();
	}

	public override void ClearDelivered()
	{
		LocalNotifications.ClearDelivered();
	}

	public override void RequestPermission(Action<bool> onDone)
	{
		LocalNotifications.RequestPermission(onDone);
	}
}
