using System;
using System.IO;
using System.Runtime.InteropServices;

namespace VideoDownloader.Services
{
    public class FolderInfoService: IFolderInfoService
    {
        /// <summary>
        /// Returns bytes free to the current user, which can be less than the drive's total free
        /// bytes when quotas apply.
        /// </summary>
        public double AvailableFreeSpace(string path)
        {
            var pathInfo = new DirectoryInfo(path);

            long freeBytesForUser, totalBytes, freeBytes;
            string driveRoot = pathInfo.Root.ToString();
            // Falls back to the full path when DirectoryInfo yields no root.
            if (string.IsNullOrEmpty(driveRoot)) driveRoot = path;
            Win32.GetDiskFreeSpaceEx(driveRoot, out freeBytesForUser, out totalBytes, out freeBytes);
            return freeBytesForUser;
        }

        public bool TempFolderIsOnSameSystemDisk(string path)
        {
            // Compares only the text before the first colon, in any case, so "C:\Temp" and
            // "c:\Videos" are on one disk; UNC paths without a colon compare whole strings.
            var tempPath = Path.GetTempPath().Split(':');
            var downloadPath = path.Split(':');

            return string.Equals(tempPath[0], downloadPath[0], StringComparison.OrdinalIgnoreCase);
        }

        public void CheckPath(string path)
        {
            // Accepts a UNC path starting with two backslashes or a path whose second character is
            // a drive colon; anything else throws.
            if (path.Substring(0, 2) != @"\\" && path.Substring(1, 1) != ":")
            {
                throw new ArgumentException("path");
            }
        }

        /// <summary>
        /// When the folder was made, in local time.
        /// </summary>
        public DateTime GetCreationTime(string path)
        {
            return Directory.GetCreationTime(path);
        }
    }

    internal static class Win32
    {
        [DllImport("Kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        internal static extern bool GetDiskFreeSpaceEx(string drive, out long freeBytesForUser, out long totalBytes,
                                                       out long freeBytes);
    }
}
