using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Common.Statistics
{
    public interface IStatisticsCollector
    {
        void Add(string name, object value);

        void SendMessage();
    }

    /// <summary>
    /// Gathers named fields and sends them as one form-encoded message.
    /// </summary>
    public class StatisticsCollector : IStatisticsCollector
    {
        private readonly Dictionary<string, object> _fields = new Dictionary<string, object>();

        public IStatisticsSender StatisticsSender { get; set; }

        /// <summary>
        /// Each name is added once; a second Add of a name throws.
        /// </summary>
        public void Add(string name, object value)
        {
            _fields.Add(name, value);
        }

        public void SendMessage()
        {
            var form = string.Join("&", _fields.Select(field =>
                field.Key + "=" + Uri.EscapeDataString(Convert.ToString(field.Value, CultureInfo.InvariantCulture))));
            StatisticsSender.Send(Encoding.UTF8.GetBytes(form));
        }
    }
}
