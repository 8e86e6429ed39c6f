/*
 * Premium pack variant that supplies its own builder for install view models. The constructor
 * hands every dependency to PremiumPack and also keeps three of them, which the factory method
 * reads directly. CreateInstallViewModelsFactory builds one payment activation view model and
 * returns a function; each time that function is called with a next-view-model callback, it
 * creates a PremiumConversionPackInstallViewModelsFactory around that shared activation view
 * model, the base's payment factory, analytics collector and offline price provider, and the
 * options.
 */
using System;
using Common.Models;
using Common.Monetization;
using Common.Services;
using Common.Tools;
using RalsaBex;
using GAnalytics;
using VideoDownloader.ViewModels.PremiumPackActivationViewModels;
using VideoDownloader.ViewModels.Packs.Factories;
using VideoDownloader.Tools;
using Common.ViewModels;

namespace VideoDownloader.Monetization.Packs
{
    public class PremiumConversionPack : PremiumPack
    {
        #region Fields
        readonly IEnvironmentProvider _environmentProvider;
        readonly IOptions _options;
        readonly ILicenseKeySetter _licenseKeySetter;
        #endregion

        #region Constructors

        public PremiumConversionPack(
            IPaymentFactory paymentFactory,
            IPaymentCheckerFactory paymentCheckerFactory,
            IEnvironmentProvider environmentProvider,
            GAnalytics.GAnalytics.IGAnalyticsCategorizedCollector googleAnalyticsCategorizedCollector,
            ILicenseKeySetter licenseKeySetter,
            IOptions options,
            ISingleOfflinePriceProvider premiumPackSingleOfflinePriceProvider)
            : base(paymentFactory,
            paymentCheckerFactory,
            premiumPackSingleOfflinePriceProvider,
            environmentProvider,
            googleAnalyticsCategorizedCollector,
            options,
            licenseKeySetter)
        {
            // These three are stored here as well as passed to the base because
            // CreateInstallViewModelsFactory reads them through these private fields.
            _environmentProvider = environmentProvider;
            _options = options;
            _licenseKeySetter = licenseKeySetter;
        }

        #endregion

        protected override Func<Action<ViewModelBase>, IPackInstallViewModelsFactory> CreateInstallViewModelsFactory(
            Func<string, string> differentOriginEventActionStringBuilder)
        {
            // Built once per call, outside the returned lambda, so every factory produced by that
            // lambda shares this activation view model and its single payment checker instance.
            var paymentActivationViewModelPremiumConversion =
                new PaymentActivationViewModelPremiumPack(
                    new DefaultProcessStarter(),
                    2,
                    PaymentCheckerFactory.CreateInstance(),
                    new KeyActivationStatisticsSenderBase(_environmentProvider, "fvd"),
                    _licenseKeySetter);

            // The caller supplies setNextViewModel, the callback the install factory uses to
            // switch views; each invocation builds a new factory with a fresh
            // DefaultProcessStarter and calls PacksBansGAnalyticsCollector.Get again.
            return setNextViewModel => new PremiumConversionPackInstallViewModelsFactory(
                paymentActivationViewModelPremiumConversion,
                setNextViewModel,
                GoogleAnalyticsCategorizedCollector,
                new DefaultProcessStarter(),
                PacksBansGAnalyticsCollector.Get(),
                PaymentFactory,
                _premiumPackSingleOfflinePriceProvider,
                _options
                );
        }
    }
}
