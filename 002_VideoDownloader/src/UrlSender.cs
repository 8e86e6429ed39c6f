using Common.Mediator;
using RalsaBex;
using MiddleChain;
using NLog;
using System.Linq;
using System.Windows;

namespace VideoDownloader
{
    public class UrlSender : IUrlSender
    {
        public static Logger Logger = LogManager.GetCurrentClassLogger();

        public void Send(UrlInfo info)
        {
            // The mediator broadcasts the link to whichever view models registered for
            // DownloadUrl; the sender does not wait for any result.
            Mediator<ViewModelMessage>.Instance.NotifyColleagues(ViewModelMessage.DownloadUrl, info);
            Logger.Info("Received url from pliugin : " + info.url);
        }
    }
}
