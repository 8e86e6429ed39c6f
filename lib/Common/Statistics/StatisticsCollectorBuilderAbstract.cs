using System;

namespace Common.Statistics
{
    /// <summary>
    /// Builds a statistics collector field by field; T is the builder itself, so each step
    /// returns the derived builder.
    /// </summary>
    public abstract class StatisticsCollectorBuilderAbstract<T>
    {
        private readonly StatisticsCollector _collector = new StatisticsCollector();

        protected StatisticsCollectorBuilderAbstract(Guid userId)
        {
            _collector.Add("UserID", userId);
        }

        protected abstract T This { get; }

        protected IStatisticsCollector Collector => _collector;

        public T AddToCollector(string name, object value)
        {
            _collector.Add(name, value);
            return This;
        }

        public T WithStatisticsSender(IStatisticsSender statisticsSender)
        {
            _collector.StatisticsSender = statisticsSender;
            return This;
        }

        public IStatisticsCollector GetCollector()
        {
            return _collector;
        }
    }
}
