using System;

namespace Common.Statistics
{
    /// <summary>
    /// Fills a statistics collector; the setters return the builder so calls can be chained.
    /// </summary>
    public class StatisticsCollectorBuilder
    {
        private readonly StatisticsCollector _collector = new StatisticsCollector();

        /// <summary>
        /// Every message carries the user's id.
        /// </summary>
        public StatisticsCollectorBuilder(Guid userId)
        {
            _collector.Add("UserID", userId);
        }

        public StatisticsCollectorBuilder WithStatisticsSender(IStatisticsSender statisticsSender)
        {
            _collector.StatisticsSender = statisticsSender;
            return this;
        }

        /// <summary>
        /// Marks the message as the report of a premium pack whose key stopped being valid.
        /// </summary>
        public StatisticsCollectorBuilder SetPremiumPackDeactivationInfo()
        {
            _collector.Add("PremiumPackDeactivated", true);
            return this;
        }

        public IStatisticsCollector GetCollector()
        {
            return _collector;
        }
    }
}
