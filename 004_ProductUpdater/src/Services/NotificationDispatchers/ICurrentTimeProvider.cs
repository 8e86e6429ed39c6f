/*
 * Supplies the current time, so callers can substitute it.
 */
using System;

namespace ProductUpdater.Services.NotificationDispatchers
{
	public interface ICurrentTimeProvider
	{
		DateTime GetCurrentDateTime();
	}
}
