using System;

namespace Common.Statistics
{
    /// <summary>
    /// Fills a statistics collector; the setters return the builder so calls can be chained.
    /// </summary>
    public class StatisticsCollectorBuilder : StatisticsCollectorBuilderAbstract<StatisticsCollectorBuilder>
    {
        public StatisticsCollectorBuilder(Guid userId)
            : base(userId)
        {
        }

        protected override StatisticsCollectorBuilder This => this;

        public StatisticsCollectorBuilder SetPremiumPackDeactivationInfo()
        {
            return AddToCollector("PremiumPackDeactivated", true);
        }
    }
}
