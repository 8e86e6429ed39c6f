namespace Common.Interfaces
{
    /// <summary>
    /// The browsers' versions that statistics report; empty where a browser is not installed.
    /// </summary>
    public interface IBrowserInfo
    {
        string GetIEVersion();
        string GetFirefoxVersion();
        string GetChromeVersion();
    }

    /// <summary>
    /// The machine as statistics report it.
    /// </summary>
    public interface ISystemInfo
    {
        string OsVersion { get; }
        bool Is64Bit { get; }
        string CpuName { get; }

        /// <summary>
        /// Bytes.
        /// </summary>
        ulong TotalRam { get; }

        bool IsGenuineWindows();
    }
}
