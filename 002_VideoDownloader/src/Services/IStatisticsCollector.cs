/*
 * Declares the one call that callers use to send a collector's gathered data.
 */
using NLog;
using VideoDownloader.Tools;

namespace VideoDownloader.Services
{
    public interface IStatisticsCollector
    {
        #region Public Methods
        void SendMessage();
        #endregion
    }
}
