/*
 * Starts the app's purchase and license-key wizards on demand. Each Show method asks its own
 * factory for a new wizard, stores it in the matching public property, replacing any earlier one,
 * and then calls Start, so each property holds the most recently shown wizard of that kind. The
 * premium conversion offer also reports an analytics event first and, when its wizard completes
 * without the premium pack active, runs an undo action the caller supplies. The king-level offer
 * reports back through one callback for both of its outcomes.
 */
using System;
using Analytics;
using Analytics.Events.FVD;
using Common.Extensions;
using RalsaBex;
using Monetization.Wizards;
using Monetization.Wizards.Downloader;
using Monetization.Wizards.ExitOffer;

namespace VideoDownloader.Models
{
    public class MainModel : IMainModel
    {
        public IPremiumPackSellingWizard PremiumPackSellingWizard { get; private set; }
        public IPremiumPackSellingWizard RemoveBrandingPackSellingWizard { get; private set; }
        public IPremiumPackSellingWizard PremiumConversionPackSellingWizard { get; private set; }
        public IPackThroughExitOfferSellingWizard PremiumPackThroughKingLevelSellingWizard { get; private set; }
        public IAlreadyHaveKeyWizard AlreadyHaveKeyWizard { get; private set; }

        private readonly IAnalytics _analytics;
        private readonly IOptions _options;
        private readonly IPremiumPackSellingWizardFactory _premiumPackSellingWizardFactory;
        /// <summary>
        /// The three premium pack factories share one interface; which wizard each yields depends
        /// only on which instance the caller passes into each constructor slot.
        /// </summary>
        private readonly IPremiumPackSellingWizardFactory _removeBrandingPackSellingWizardFactory;
        private readonly IPremiumPackSellingWizardFactory _conversionPremiumPackSellingWizardFactory;
        private readonly IPackThroughExitOfferSellingWizardFactory _premiumPackThroughKingLevelSellingWizardFactory;
        private readonly IAlreadyHaveKeyWizardFactory _alreadyHaveKeyWizardFactory;

        public MainModel(IAnalytics analytics, IOptions options, 
            IPremiumPackSellingWizardFactory premiumPackSellingWizardFactory, IPremiumPackSellingWizardFactory removeBrandingPackSellingWizardFactory, IPremiumPackSellingWizardFactory conversionPremiumPackSellingWizardFactory, 
            IPackThroughExitOfferSellingWizardFactory premiumPackThroughKingLevelSellingWizardFactory, IAlreadyHaveKeyWizardFactory alreadyHaveKeyWizardFactory)
        {
            _analytics = analytics;
            _options = options;
            _premiumPackSellingWizardFactory = premiumPackSellingWizardFactory;
            _removeBrandingPackSellingWizardFactory = removeBrandingPackSellingWizardFactory;
            _conversionPremiumPackSellingWizardFactory = conversionPremiumPackSellingWizardFactory;
            _premiumPackThroughKingLevelSellingWizardFactory = premiumPackThroughKingLevelSellingWizardFactory;
            _alreadyHaveKeyWizardFactory = alreadyHaveKeyWizardFactory;
        }

        public void ShowPremiumOffer()
        {
            // The Popup form source is passed here, as for the remove-branding and conversion
            // offers; the king-level and already-have-key factories take no source.
            PremiumPackSellingWizard = _premiumPackSellingWizardFactory.CreateInstance(FvdPremiumPackPurchaseFormSource.Popup);
            PremiumPackSellingWizard.Start();
        }

        public void ShowRemoveBrandingOffer()
        {
            RemoveBrandingPackSellingWizard = _removeBrandingPackSellingWizardFactory.CreateInstance(FvdPremiumPackPurchaseFormSource.Popup);
            RemoveBrandingPackSellingWizard.Start();
        }

        public void ShowPremiumConversionOffer(string premiumFormat, Action restoreUnpremiumValue)
        {
            // The event carrying the requested format is sent before the wizard is created, so it
            // is recorded even if creation or Start throws.
            _analytics.HandleEvent(new ShowPremiumConversionPurchaseFormEvent(premiumFormat));
            PremiumConversionPackSellingWizard = _conversionPremiumPackSellingWizardFactory.CreateInstance(FvdPremiumPackPurchaseFormSource.Popup);
            
            // The handler is attached before Start so it is in place even if Completed is raised
            // from inside Start. PremiumPackActivated is read at completion time: if it is still
            // false, restoreUnpremiumValue runs, and after a successful activation it does not.
            PremiumConversionPackSellingWizard.Completed += () =>
            {
                if (!_options.PremiumPackActivated)
                {
                    restoreUnpremiumValue.Invoke();
                }
            };

            PremiumConversionPackSellingWizard.Start();
        }

        public void ShowKingLevelOffer(Action completed)
        {
            PremiumPackThroughKingLevelSellingWizard = _premiumPackThroughKingLevelSellingWizardFactory.CreateInstance();
            // One callback is attached to both OfferDeclined and Completed, so the caller resumes
            // on either outcome; if both events are raised, it runs twice.
            PremiumPackThroughKingLevelSellingWizard.OfferDeclined += completed;
            PremiumPackThroughKingLevelSellingWizard.Completed += completed;
            PremiumPackThroughKingLevelSellingWizard.Start();
        }

        public void ShowAlreadyHaveKeyView()
        {
            AlreadyHaveKeyWizard = _alreadyHaveKeyWizardFactory.CreateInstance();
            AlreadyHaveKeyWizard.Start();
        }
    }
}
