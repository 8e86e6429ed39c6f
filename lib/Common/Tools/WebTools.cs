using System;
using System.Diagnostics;
using System.Net.NetworkInformation;

namespace Common.Tools
{
    /// <summary>
    /// A payment: the checkout link it opens.
    /// </summary>
    public interface IWebPayment
    {
        string GenerateLink();
    }

    public interface IUrlOpener
    {
        void Open(Uri uri);
    }

    /// <summary>
    /// Opens an address in the default browser.
    /// </summary>
    public class UrlOpener : IUrlOpener
    {
        public void Open(Uri uri)
        {
            Process.Start(uri.AbsoluteUri);
        }
    }

    public interface IProcessStarter
    {
        void Start(string fileName);
    }

    /// <summary>
    /// Starts a program, or opens a file or an address with the program the shell gives it.
    /// </summary>
    public class DefaultProcessStarter : IProcessStarter
    {
        public void Start(string fileName)
        {
            Process.Start(fileName);
        }
    }

    public static class InternetChecker
    {
        /// <summary>
        /// Whether the machine has a network connection up.
        /// </summary>
        public static bool CheckInternetConnection()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }
    }
}
