/*
 * Factory that stores premium-pack payment dependencies once. Each CreateViewModel call builds a
 * new PaymentActivationViewModelPremiumPack from them, so each returned view model is a separate
 * instance fed the same services.
 */
using Common.Models;
using Common.Services;
using Common.Tools;
using VideoDownloader.ViewModels.PremiumPackActivationViewModels;

namespace VideoDownloader.Models.Packs
{
    public class PremiumPackPaymentActicationViewModelFactory : IPaymentActicationViewModelFactory
    {
        private readonly IProcessStarter _processStarter;
        /// <summary>
        /// Minimum donation in whole dollars, passed through unchanged to every view model this
        /// factory creates.
        /// </summary>
        private readonly int _minimalDonateInDollars;
        private readonly IPackPaymentChecker _packPaymentChecker;
        private readonly IKeyActivationStatisticsSender _keyActivationStatisticsSender;
        private readonly ILicenseKeySetter _licenseKeySetter;
        private readonly Common.ApplicationSettings _applicationSettings;

        public PremiumPackPaymentActicationViewModelFactory(IProcessStarter processStarter,
            int minimalDonateInDollars, 
            IPackPaymentChecker packPaymentChecker, 
            IKeyActivationStatisticsSender keyActivationStatisticsSender,
            ILicenseKeySetter licenseKeySetter,
            Common.ApplicationSettings applicationSettings)
        {
            _processStarter = processStarter;
            _minimalDonateInDollars = minimalDonateInDollars;
            _packPaymentChecker = packPaymentChecker;
            _keyActivationStatisticsSender = keyActivationStatisticsSender;
            _licenseKeySetter = licenseKeySetter;
            _applicationSettings = applicationSettings;
        }

        /// <summary>
        /// Each call returns a separate view model; GiraffeAdaptedPackFactory calls this once per
        /// pack it creates, giving each adapter its own instance.
        /// </summary>
        public PaymentActivationViewModel CreateViewModel()
        {
            return new PaymentActivationViewModelPremiumPack(_processStarter, 
                _minimalDonateInDollars, 
                _packPaymentChecker, 
                _keyActivationStatisticsSender,
                _licenseKeySetter,
                _applicationSettings);
        }
    }
}
