/*
 * Defines the premium pack: it points to the pack's learn-more page and, on install, builds the
 * view-model factory behind the purchase and key-activation screens. Install turns the
 * origin-event builder into a factory through the base class and passes it to InstallInternal with
 * the optional owner. CreateInstallViewModelsFactory builds one payment-activation view model at
 * once and returns a function that, given a callback for switching the current view model, creates
 * a PremiumPackInstallViewModelsFactory around that view model.
 */
using RalsaBex;
using VideoDownloader.Monetization.Activators;
using VideoDownloader.Monetization.Packs.Abstract;
using VideoDownloader.ViewModels.ConvertPackActivationViewModels;
using VideoDownloader.ViewModels.PremiumConvertPackActivationViewModels;
using VideoDownloader.ViewModels.Packs.Factories;
using VideoDownloader.ViewModels.PremiumPackActivationViewModels;
using VideoDownloader.Models;
using VideoDownloader.Properties;
using Common.Monetization;
using System;
using VideoDownloader.Monetization.Analytics;
using Common.Services;
using VideoDownloader.Features;
using VideoDownloader.Models.Packs;
using VideoDownloader.Tools;
using Common.Models;
using Common.Tools;
using GAnalytics;
using GAnalytics.GAnalytics;

namespace VideoDownloader.Monetization.Packs
{
    public class PremiumPack : BasePack
    {
        protected readonly IPaymentFactory PaymentFactory;
        /// <summary>
        /// Handed unchanged to each install factory, where it supplies the price shown on the
        /// purchase screen.
        /// </summary>
        protected readonly ISingleOfflinePriceProvider _premiumPackSingleOfflinePriceProvider;

        protected readonly IGAnalyticsCategorizedCollector GoogleAnalyticsCategorizedCollector;
        private readonly IOptions _options;
        private readonly ILicenseKeySetter _licenseKeySetter;
        private readonly IEnvironmentProvider _environmentProvider;

        /// <summary>
        /// Called once per CreateInstallViewModelsFactory call to give the activation view model
        /// its payment checker.
        /// </summary>
        protected IPaymentCheckerFactory PaymentCheckerFactory { get; }

        /// <summary>
        /// Smallest donation amount, in dollars, passed to the payment-activation view model.
        /// </summary>
        protected const int MinimalDonateInDollars = 2;
        public const string PackName = "premiumpack";

        public PremiumPack(
            IPaymentFactory paymentFactory,
            IPaymentCheckerFactory paymentCheckerFactory,
            ISingleOfflinePriceProvider premiumPackSingleOfflinePriceProvider,
            IEnvironmentProvider environmentProvider,
            IGAnalyticsCategorizedCollector googleAnalyticsCategorizedCollector,
            IOptions options,
            ILicenseKeySetter licenseKeySetter)
        {
            PaymentFactory = paymentFactory;
            _premiumPackSingleOfflinePriceProvider = premiumPackSingleOfflinePriceProvider;
            _environmentProvider = environmentProvider;
            GoogleAnalyticsCategorizedCollector = googleAnalyticsCategorizedCollector;
            _options = options;
            _licenseKeySetter = licenseKeySetter;
            PaymentCheckerFactory = paymentCheckerFactory;
            _licenseKeySetter = licenseKeySetter;
        }

        public override Uri PackSiteUri
        {
            get
            {
                // A new Uri is built on every read; a malformed URL string throws
                // UriFormatException here.
                return new Uri(DorteTra.PremiumLearnMoreUrl);
            }
        }

        public override void Install(Func<string, string> differentOriginEventActionStringBuilder, object owner = null)
        {
            var createInstallViewModelsFactory = InstallViewModelsFactory(differentOriginEventActionStringBuilder);

            InstallInternal(createInstallViewModelsFactory, owner);
        }

        protected override Func<Action<Common.ViewModels.ViewModelBase>, IPackInstallViewModelsFactory> CreateInstallViewModelsFactory(
            Func<string, string> differentOriginEventActionStringBuilder)
        {
            // Created outside the returned lambda, so every factory that one returned function
            // produces shares this activation view model and its payment checker.
            var actionViewModel = new PaymentActivationViewModelPremiumPack(
                new DefaultProcessStarter(),
                MinimalDonateInDollars,
                PaymentCheckerFactory.CreateInstance(),
                new KeyActivationStatisticsSender(_environmentProvider,"fvd"),
                _licenseKeySetter);

            // The caller supplies setNextViewModel later so the factory can switch screens; each
            // call of this function creates a new factory and a new DefaultProcessStarter.
            return (setNextViewModel) =>
                    new PremiumPackInstallViewModelsFactory(
                        actionViewModel,
                        setNextViewModel,
                        GoogleAnalyticsCategorizedCollector,
                        new DefaultProcessStarter(),
                        PacksBansGAnalyticsCollector.Get(),
                        PaymentFactory,
                        _options,
                        _premiumPackSingleOfflinePriceProvider
                        );
        }
    }
}
