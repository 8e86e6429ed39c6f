/*
 * Maps an environment name to an ApplicationEnvironment value. The name is fetched through the
 * stored delegate on every call, so the options-based constructor picks up later changes to
 * EnvironmentName.
 */
using System;

using Common.Models;
using Common.Tools;

namespace RalsaBex.Models
{
    public class EnvironmentProviderFVD : IEnvironmentProvider
    {
        private readonly Func<string> _getEnvironmentName;

        public ApplicationEnvironment GetEnvironment()
        {
            switch (_getEnvironmentName())
            {
                // A null or empty name means Production. Matching is case-sensitive, so any name
                // other than exactly "Staging" throws NotSupportedException.
                case null:
                case "":
                    return ApplicationEnvironment.Production;

                case "Staging":
                    return ApplicationEnvironment.Staging;

                default:
                    throw new NotSupportedException();
            }
        }

        public EnvironmentProviderFVD(Func<string> getEnvironmentName)
        {
            _getEnvironmentName = getEnvironmentName;
        }

        public EnvironmentProviderFVD(IOptions options)
            : this(() => options.EnvironmentName)
        {
        }
    }
}
