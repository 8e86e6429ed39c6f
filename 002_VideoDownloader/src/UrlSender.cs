using Common.Mediator;
using RalsaBex;
using MiddleChain;
using NLog;
using System.Linq;
using System.Windows;
using System.ServiceModel;

namespace VideoDownloader
{
    public class UrlSender : IUrlSender
    {
        public static Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Opens the address that the browser plug-in sends to. A second start finds it held by the
        /// first: that is only logged, and the host comes back closed.
        /// </summary>
        public static ServiceHost Host()
        {
            var host = new ServiceHost(typeof(UrlSender));
            host.AddServiceEndpoint(typeof(IUrlSender), UrlSenderEndpoint.Binding, UrlSenderEndpoint.Address);
            try
            {
                host.Open();
            }
            catch (System.Exception ex)
            {
                host.Abort();
                Logger.Warn("Couldn't host the url sender: " + ex.Message);
            }
            return host;
        }

        public void Send(UrlInfo info)
        {
            // The mediator broadcasts the link to whichever view models registered for
            // DownloadUrl; the sender does not wait for any result.
            Mediator<ViewModelMessage>.Instance.NotifyColleagues(ViewModelMessage.DownloadUrl, info);
            Logger.Info("Received url from pliugin : " + info.url);
        }
    }
}
