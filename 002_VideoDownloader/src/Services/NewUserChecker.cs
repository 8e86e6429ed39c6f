/*
 * Reports a new user when an AdvertisementState key exists under the given path in the current
 * user's registry hive.
 */
using Common.Tools;

namespace VideoDownloader.Services
{
    public class NewUserChecker : INewUserChecker
    {
        private readonly IRegedit _regedit;

        public NewUserChecker(string regeditPath)
        {
            _regedit = new Regedit(Hive.HKCU, regeditPath);
        }

        public bool IsNewUser() => _regedit.KeyExists("AdvertisementState");
    }
}
