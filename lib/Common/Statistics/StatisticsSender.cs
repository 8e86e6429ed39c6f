using System;
using System.Net;
using NLog;

namespace Common.Statistics
{
    /// <summary>
    /// Posts statistics messages as a form to one server script.
    /// </summary>
    public class StatisticsSender : IStatisticsSender
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        private readonly Uri _uri;

        public StatisticsSender(Uri uri)
        {
            _uri = uri;
        }

        /// <summary>
        /// Statistics never stop the caller: with no server or a failed post the message is
        /// logged and dropped.
        /// </summary>
        public void Send(byte[] data)
        {
            try
            {
                using (var client = new WebClient())
                {
                    client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                    client.UploadData(_uri, data);
                }
            }
            catch (Exception ex)
            {
                _logger.Warn("Statistics not sent to " + _uri + ": " + ex.Message);
            }
        }
    }
}
