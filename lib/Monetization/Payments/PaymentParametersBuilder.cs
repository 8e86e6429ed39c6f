using System;
using System.Collections.Generic;

namespace Monetization.Payments
{
    /// <summary>
    /// Who the user is and where, as payments and their analytics report it.
    /// </summary>
    public class CommonAnalyticsParameters
    {
        public string UserId { get; set; }
        public string SessionId { get; set; }
        public string CohortDay { get; set; }
        public string CohortWeek { get; set; }
        public string Language { get; set; }
        public string Country { get; set; }
        public string Region { get; set; }
        public string City { get; set; }
        public string AppVersion { get; set; }
        public string OsVersion { get; set; }
        public string ShortAppName { get; set; }
    }

    /// <summary>
    /// The parameters every payment carries: the common analytics parameters and the install date.
    /// </summary>
    public class PaymentParametersBuilder
    {
        private readonly CommonAnalyticsParameters _parameters;
        private readonly DateTime _installationDate;

        public PaymentParametersBuilder(CommonAnalyticsParameters parameters, DateTime installationDate)
        {
            _parameters = parameters;
            _installationDate = installationDate;
        }

        public Dictionary<string, string> Build()
        {
            return new Dictionary<string, string>
            {
                ["uid"] = _parameters.UserId,
                ["session"] = _parameters.SessionId,
                ["cohort"] = _parameters.CohortDay,
                ["cohort_week"] = _parameters.CohortWeek,
                ["lang"] = _parameters.Language,
                ["country"] = _parameters.Country,
                ["region"] = _parameters.Region,
                ["city"] = _parameters.City,
                ["version"] = _parameters.AppVersion,
                ["os"] = _parameters.OsVersion,
                ["app"] = _parameters.ShortAppName,
                ["installed"] = _installationDate.ToString("yyyy-MM-dd")
            };
        }
    }

    public interface IExtendablePaymentParametersBuilder
    {
        void AppendExperimentInfo(PaymentExperimentInfo experimentInfo);

        /// <summary>
        /// The parameters by name, each split test's group under its parameter name.
        /// </summary>
        Dictionary<string, string> Build();
    }

    /// <summary>
    /// The payment parameters, with the split tests' groups appended as they are given.
    /// </summary>
    public class ExtendablePaymentParametersBuilder : IExtendablePaymentParametersBuilder
    {
        private readonly PaymentParametersBuilder _builder;
        private readonly List<PaymentExperimentInfo> _experiments = new List<PaymentExperimentInfo>();

        public ExtendablePaymentParametersBuilder(PaymentParametersBuilder builder)
        {
            _builder = builder;
        }

        public void AppendExperimentInfo(PaymentExperimentInfo experimentInfo)
        {
            _experiments.Add(experimentInfo);
        }

        public Dictionary<string, string> Build()
        {
            var parameters = _builder.Build();
            foreach (var experiment in _experiments)
            {
                parameters[experiment.ParameterName] = experiment.GroupName;
            }
            return parameters;
        }
    }

    /// <summary>
    /// A split test's payment parameter name and this user's group in it.
    /// </summary>
    public class PaymentExperimentInfo
    {
        public PaymentExperimentInfo(string parameterName, string groupName)
        {
            ParameterName = parameterName;
            GroupName = groupName;
        }

        public string ParameterName { get; }
        public string GroupName { get; }
    }
}
