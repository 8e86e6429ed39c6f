/*
 * Contract for a notification source. It exposes readiness, display state and several timestamps,
 * and Notify shows the notification.
 */
using System;

namespace ProductUpdater.Services
{
	public interface INotifier
	{
		DateTime LastNotificationTime { get; }
		DateTime LastNotificationPopupTimeProvidedByApplication { get;}
		DateTime LastNotificationPopupTimeProvidedByInstaller { get;}
		DateTime InstallationTimestamp { get;}
        bool IsReady { get; }
		bool HasBeenDisplayed { get; }
        bool NotificationWasShownAfterUpdateOrInstallation { get; }
        bool ShouldSendStatistics { get; set; }
        void Notify();
	}
}
