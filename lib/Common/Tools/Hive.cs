using Microsoft.Win32;

namespace Common.Tools
{
    /// <summary>
    /// The registry hives a Regedit opens; the alias spellings reach the same hive.
    /// </summary>
    public enum Hive
    {
        CurrentUser = RegistryHive.CurrentUser,
        LocalMachine = RegistryHive.LocalMachine,
        CURRENT_USER = CurrentUser,
        HKCU = CurrentUser,
        HkeyLocalMachine = LocalMachine
    }
}
