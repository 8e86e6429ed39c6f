/*
 * Reports whether a newer version exists for the given application.
 */
using ProductUpdater.Model;

namespace ProductUpdater.Services
{
	public interface IUpdateChecker
	{
		bool IsNewVersionAvailable(IDravotoApplication dravotoApplication);
	}
}
