/*
 * Looks up which environment the provider reports, picks that environment's activation server, and
 * passes the key and product to the activation checker. The checker's answer is returned
 * unchanged.
 */
using System;

namespace Common.Tools.LicenseValidation
{
    /// <summary>
    /// Key status from the activation server of the current environment.
    /// </summary>
    public class LicenceStatusChecker : ILicenceStatusChecker
    {
        private static readonly Uri ProductionServer = new Uri("https://activation.vendor.example/api/v1/status");
        private static readonly Uri StagingServer = new Uri("http://staging-activation.vendor.example/api/v1/status");

        private readonly ActivationChecker _activationChecker;
        private readonly IEnvironmentProvider _environmentProvider;

        public LicenceStatusChecker(ActivationChecker activationChecker, IEnvironmentProvider environmentProvider)
        {
            _activationChecker = activationChecker;
            _environmentProvider = environmentProvider;
        }

        public ActivationValidatorResponseModel GetLicenceStatus(string key, string product)
        {
            // Only Staging selects the staging server; anything else goes to production. The
            // environment is read again on every call, so a provider whose answer changes takes
            // effect on the next check.
            var server = _environmentProvider.GetEnvironment() == ApplicationEnvironment.Staging ? StagingServer : ProductionServer;
            return _activationChecker.Check(server, key, product);
        }
    }
}
