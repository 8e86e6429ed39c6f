/*
 * Contract for asking whether a license key is absent from a blacklist.
 */
namespace RalsaBex
{
    public interface IBlackListKeyChecker
    {
        bool KeyIsNotInBlackList(string key);
    }
}
