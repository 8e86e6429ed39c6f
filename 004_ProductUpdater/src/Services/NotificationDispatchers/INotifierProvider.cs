/*
 * Yields the next notifier and records when notification last occurred.
 */
using System;

namespace ProductUpdater.Services.NotificationDispatchers
{
	public interface INotifierProvider
	{
		INotifier GetNextNotifier();
		void UpdateLastNotificationTime(DateTime lastNotificationTime);
	}
}
