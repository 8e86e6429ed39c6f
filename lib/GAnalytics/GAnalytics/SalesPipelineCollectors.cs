using Common;
using RalsaBex;

namespace GAnalytics.GAnalytics
{
    /// <summary>
    /// Collectors of the sales pipelines: hits go under the premium pack's tracking id with the
    /// user's id as client id, only while statistics are installed.
    /// </summary>
    public static class SalesPipelineCollectors
    {
        private const string PremiumPackTrackingId = "UA-00000000-48";

        public static AnalyticsCollectorBase GetForPremiumPackSalesPipeline(ApplicationSettings applicationSettings)
        {
            return GAnalyticsAsyncCollector.Create(PremiumPackTrackingId, applicationSettings.UserID.ToString(),
                () => applicationSettings.IsStatisticsInstalled);
        }

        /// <summary>
        /// Remove-branding offers are for users without the premium pack, so nothing is sent once
        /// it is activated.
        /// </summary>
        public static AnalyticsCollectorBase GetForRemoveBrandingSalesPipelineGAnalyticsCollector(IOptions options, ApplicationSettings applicationSettings)
        {
            return new ConditionAnalyticsSender(GetForPremiumPackSalesPipeline(applicationSettings), () => !options.PremiumPackActivated, null, null);
        }
    }
}
