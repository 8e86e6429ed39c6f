/*
 * Holds the settings needed to verify a pack payment and builds a new checker from them on
 * request. Each CreateInstance pairs the shared license checker with a new MailChecker and adds
 * the application short name. The MailChecker is made from the pack name, environment provider,
 * installation date and version, so each checker gets its own MailChecker.
 */
using System;
using Common.Monetization;
using Common.Tools;
using Common.Tools.License;
using Common.Tools.LicenseValidation;

namespace VideoDownloader.Monetization.Packs
{
    public class PaymentCheckerFactory : IPaymentCheckerFactory
    {
        private readonly ILicenseChecker _licenseChecker;
        private readonly string _packName;
        private readonly IEnvironmentProvider _environmentProvider;
        private readonly DateTime _installationDate;
        private readonly string _version;
        private readonly string _applicationShortName;

        public PaymentCheckerFactory(ILicenseChecker licenseChecker, string packName, IEnvironmentProvider environmentProvider, DateTime installationDate, string version, string applicationShortName)
        {
            _licenseChecker = licenseChecker;
            _packName = packName;
            _environmentProvider = environmentProvider;
            _installationDate = installationDate;
            _version = version;
            _applicationShortName = applicationShortName;
        }

        public IPackPaymentChecker CreateInstance()
        {
            return new PackPaymentChecker(_licenseChecker, new MailChecker(_packName, _environmentProvider, _installationDate, _version), _applicationShortName);
        }
    }
}
