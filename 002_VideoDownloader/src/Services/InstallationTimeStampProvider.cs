using System;
using System.Globalization;

namespace VideoDownloader.Services
{
    /// <summary>
    /// The date the program was installed: the installer's time stamp (seconds since 1970, UTC),
    /// or, when there is none, the date the program's folder was made.
    /// </summary>
    public class InstallationTimeStampProvider
    {
        private readonly string _timeStamp;
        private readonly FolderInfoService _folderInfoService;

        public InstallationTimeStampProvider(string timeStamp, FolderInfoService folderInfoService)
        {
            _timeStamp = timeStamp;
            _folderInfoService = folderInfoService;
        }

        /// <summary>
        /// Local time.
        /// </summary>
        public DateTime GetDateTime()
        {
            long seconds;
            return long.TryParse(_timeStamp, NumberStyles.None, CultureInfo.InvariantCulture, out seconds)
                ? DateTimeOffset.FromUnixTimeSeconds(seconds).LocalDateTime
                : _folderInfoService.GetCreationTime(AppDomain.CurrentDomain.BaseDirectory);
        }
    }
}
