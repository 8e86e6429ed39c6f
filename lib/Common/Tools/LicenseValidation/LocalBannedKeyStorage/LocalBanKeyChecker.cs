using System.Collections.Generic;
using RalsaBex;

namespace Common.Tools.LicenseValidation.LocalBannedKeyStorage
{
    /// <summary>
    /// Checks a key against a list of banned keys kept in the program, without asking a server.
    /// </summary>
    public class LocalBanKeyChecker : IBlackListKeyChecker
    {
        private readonly FvdBuiltInBannedKeyStorage _bannedKeyStorage;

        public LocalBanKeyChecker(FvdBuiltInBannedKeyStorage bannedKeyStorage)
        {
            _bannedKeyStorage = bannedKeyStorage;
        }

        public bool KeyIsNotInBlackList(string key)
        {
            return !_bannedKeyStorage.Contains(key);
        }
    }

    /// <summary>
    /// The keys banned for FVD that ship inside the program. The maker's list is not in the
    /// repository, so this one holds none.
    /// </summary>
    public class FvdBuiltInBannedKeyStorage
    {
        private static readonly HashSet<string> BannedKeys = new HashSet<string>();

        public bool Contains(string key)
        {
            return BannedKeys.Contains(key);
        }
    }
}
