/*
 * Opens a URI that the implementation itself supplies, taking no argument.
 */
namespace ProductUpdater.Services
{
	public interface IUrlOpener
	{
		void OpenUri();
	}
}
