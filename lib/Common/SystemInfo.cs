/*
 * Reads browser versions and the processor name from the registry, and asks Windows for the
 * physical memory size and the licensing state through two native calls. Each reading falls back
 * to an empty string, zero or false when the data is missing or a call fails.
 */
using System;
using System.Runtime.InteropServices;
using Common.Interfaces;
using Microsoft.Win32;

namespace Common
{
    /// <summary>
    /// The browsers' versions, read where their installers write them in the registry.
    /// </summary>
    public class BrowserInfo : IBrowserInfo
    {
        public string GetIEVersion()
        {
            // Checks svcVersion first, then Version, and gives an empty string when neither exists
            // as a string value.
            return Read(Registry.LocalMachine, @"SOFTWARE\Microsoft\Internet Explorer", "svcVersion")
                   ?? Read(Registry.LocalMachine, @"SOFTWARE\Microsoft\Internet Explorer", "Version") ?? string.Empty;
        }

        public string GetFirefoxVersion()
        {
            return Read(Registry.LocalMachine, @"SOFTWARE\Mozilla\Mozilla Firefox", "CurrentVersion") ?? string.Empty;
        }

        public string GetChromeVersion()
        {
            return Read(Registry.CurrentUser, @"Software\Google\Chrome\BLBeacon", "version") ?? string.Empty;
        }

        /// <summary>
        /// Opens the key read-only. A missing key gives null through ?., and a value of a
        /// non-string type, such as a DWORD, gives null through as.
        /// </summary>
        internal static string Read(RegistryKey hive, string path, string name)
        {
            using (var key = hive.OpenSubKey(path))
            {
                return key?.GetValue(name) as string;
            }
        }
    }

    /// <summary>
    /// The machine: its system, processor and memory, and whether Windows is genuine.
    /// </summary>
    public class SystemInfo : ISystemInfo
    {
        private static readonly Guid WindowsApplicationId = new Guid("55c92734-d682-4d71-983e-d6ec3f16059f");

        public string OsVersion => Environment.OSVersion.VersionString;

        public bool Is64Bit => Environment.Is64BitOperatingSystem;

        public string CpuName => BrowserInfo.Read(Registry.LocalMachine, @"HARDWARE\DESCRIPTION\System\CentralProcessor\0", "ProcessorNameString") ?? string.Empty;

        public ulong TotalRam
        {
            get
            {
                // The native call needs Length set to the structure's size, here 64 bytes from two
                // uints and seven ulongs. The fields must keep this order to match the native
                // layout.
                var status = new MemoryStatus { Length = (uint)Marshal.SizeOf(typeof(MemoryStatus)) };
                return GlobalMemoryStatusEx(ref status) ? status.TotalPhysical : 0;
            }
        }

        public bool IsGenuineWindows()
        {
            var applicationId = WindowsApplicationId;
            int state;
            // The id goes by reference because the import takes a pointer. Success needs both a
            // zero result and a zero state; any other pair gives false.
            return SLIsGenuineLocal(ref applicationId, out state, IntPtr.Zero) == 0 && state == 0;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct MemoryStatus
        {
            public uint Length;
            public uint MemoryLoad;
            public ulong TotalPhysical;
            public ulong AvailablePhysical;
            public ulong TotalPageFile;
            public ulong AvailablePageFile;
            public ulong TotalVirtual;
            public ulong AvailableVirtual;
            public ulong AvailableExtendedVirtual;
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool GlobalMemoryStatusEx(ref MemoryStatus status);

        [DllImport("slwga.dll")]
        private static extern int SLIsGenuineLocal(ref Guid applicationId, out int genuineState, IntPtr options);
    }
}
