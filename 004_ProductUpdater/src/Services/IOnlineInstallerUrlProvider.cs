/*
 * Resolves the online installer address for a given application.
 */
using System;
using ProductUpdater.Model;

namespace ProductUpdater.Services
{
	public interface IOnlineInstallerUrlProvider
	{
		Uri GetOnlineInstallerUrl(IDravotoApplication application);
	}
}
