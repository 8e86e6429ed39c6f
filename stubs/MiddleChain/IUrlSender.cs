// Stand-in for MiddleChain, the contract between the browser plug-in and the program: the plug-in
// sends the address of a page to download through IUrlSender, hosted by the program at Address on
// Binding, a TCP port of this machine.
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace MiddleChain
{
    [ServiceContract]
    public interface IUrlSender
    {
        [OperationContract]
        void Send(UrlInfo info);
    }

    /// <summary>
    /// The plug-in's record of a link, as the program's own UrlInfo holds it.
    /// </summary>
    public class UrlInfo : VideoDownloader.ViewModels.UrlInfo
    {
    }

    public static class UrlSenderEndpoint
    {
        public static Uri Address { get; } = new Uri("net.tcp://localhost:8733/MiddleChain/UrlSender");

        public static Binding Binding => new NetTcpBinding(SecurityMode.None);
    }
}
