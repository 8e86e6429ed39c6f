/*
 * Premium pack built from fixed arguments: a payment factory with empty strings, "En" and today's
 * date, and a license checker factory using the options' checker under the "premiumpack" name. It
 * also gets an AlwaysProductionEnvironmentProvider and a conversion analytics collector with a
 * callback that reads whether statistics are installed.
 */
using System;
using RalsaBex;
using RalsaBex.Models;
using GAnalytics;
using GAnalytics.Common;
using GAnalytics.Parameters;
using Common;
using Common.Models;

namespace VideoDownloader.Monetization.Packs
{
    public class PremiumPackTestable : PremiumPack
    {
        public PremiumPackTestable()
            : base(new PaymentFactory(String.Empty, String.Empty, "En", DateTime.Today, "0.0.0.0", 1), 
            new PaymentCheckerFactory(
                Options.Instance.PremiumPackLicenseChecker, 
                "premiumpack", 
                new AlwaysProductionEnvironmentProvider(), 
                DateTime.Today,
                "0.0.0.0"), 
            new AlwaysProductionEnvironmentProvider(),
            new GAnalytics.GAnalytics.GAnalyticsCategorizedCollector(
                "UA-00000000-0", 
                "Premium Conversion",
                ()=>ApplicationSettings.Instance.IsStatisticsInstalled))
        { }
    }
}
