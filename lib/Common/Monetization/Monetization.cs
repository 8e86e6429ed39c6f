using System;
using System.Net.Http;
using Common.Tools;
using Common.Tools.License;
using Newtonsoft.Json.Linq;

namespace Common.Monetization
{
    /// <summary>
    /// The payments of a pack: by PayPal and by card.
    /// </summary>
    public interface IPaymentFactory
    {
        IWebPayment GetPayPalPayment();
        IWebPayment GetCardWebPayment();
    }

    public interface IPaymentCheckerFactory
    {
        IPackPaymentChecker CreateInstance();
    }

    /// <summary>
    /// Whether the user with this mail address has paid for the pack: the key bought, or null.
    /// </summary>
    public interface IPackPaymentChecker
    {
        string CheckPayment(string mail);
    }

    /// <summary>
    /// A payment counts when the payment server knows it and the key it gives passes the licence
    /// check.
    /// </summary>
    public class PackPaymentChecker : IPackPaymentChecker
    {
        private readonly ILicenseChecker _licenseChecker;
        private readonly MailChecker _mailChecker;
        private readonly string _applicationShortName;

        public PackPaymentChecker(ILicenseChecker licenseChecker, MailChecker mailChecker, string applicationShortName)
        {
            _licenseChecker = licenseChecker;
            _mailChecker = mailChecker;
            _applicationShortName = applicationShortName;
        }

        public string CheckPayment(string mail)
        {
            var key = _mailChecker.GetPaidKey(mail, _applicationShortName);
            return key != null && _licenseChecker.CheckKey(key).IsKeyValid ? key : null;
        }
    }

    /// <summary>
    /// Asks the payment server for the key a mail address paid for: {"paid": true, "key": "..."}.
    /// Null when it has none, or can't be reached.
    /// </summary>
    public class MailChecker
    {
        private readonly string _packName;
        private readonly IEnvironmentProvider _environmentProvider;
        private readonly DateTime _installationDate;
        private readonly string _version;
        private readonly HttpMessageHandler _handler;

        public MailChecker(string packName, IEnvironmentProvider environmentProvider, DateTime installationDate, string version,
            HttpMessageHandler handler = null)
        {
            _packName = packName;
            _environmentProvider = environmentProvider;
            _installationDate = installationDate;
            _version = version;
            _handler = handler ?? new HttpClientHandler();
        }

        public string GetPaidKey(string mail, string applicationShortName)
        {
            var url = PaymentServer.Url(_environmentProvider, "check") + "?pack=" + Uri.EscapeDataString(_packName)
                      + "&mail=" + Uri.EscapeDataString(mail) + "&app=" + Uri.EscapeDataString(applicationShortName)
                      + "&installed=" + _installationDate.ToString("yyyy-MM-dd") + "&version=" + Uri.EscapeDataString(_version ?? string.Empty);
            try
            {
                using (var client = new HttpClient(_handler, false) { Timeout = TimeSpan.FromSeconds(10) })
                {
                    var answer = JObject.Parse(client.GetStringAsync(url).Result);
                    return (bool?)answer["paid"] == true ? (string)answer["key"] : null;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    /// <summary>
    /// The payment server of each environment.
    /// </summary>
    public static class PaymentServer
    {
        public static string Url(IEnvironmentProvider environmentProvider, string path)
        {
            return (environmentProvider.GetEnvironment() == ApplicationEnvironment.Production
                       ? "https://payments.vendor.example/"
                       : "http://staging-payments.vendor.example/") + path;
        }
    }
}
