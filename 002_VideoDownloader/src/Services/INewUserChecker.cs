/*
 * Reports whether the current user counts as a new user.
 */
namespace VideoDownloader.Services
{
    public interface INewUserChecker
    {
        bool IsNewUser();
    }
}
