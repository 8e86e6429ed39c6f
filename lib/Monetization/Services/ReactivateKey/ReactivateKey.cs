/*
 * Builds a reactivation service that posts a key, with this machine's hash, to the activation
 * server and reports only whether the server answered with success. The factory collects its
 * dependencies through chained calls. Create then passes the environment and a fresh HTTP handler
 * to the service, which picks the server by environment on each call.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Analytics;
using Common.Tools;
using Common.Tools.HashCalculators;

namespace Monetization.Services.ReactivateKey
{
    /// <summary>
    /// Moves a key's activation from another computer to this one.
    /// </summary>
    public interface IReactivateKeyService
    {
        bool Reactivate(string key);
    }

    public class ReactivateKeyServiceFactory
    {
        private IAnalytics _analytics;
        private IEnvironmentProvider _environmentProvider;

        public ReactivateKeyServiceFactory WithAnalytics(IAnalytics analytics)
        {
            _analytics = analytics;
            return this;
        }

        public ReactivateKeyServiceFactory WithEnvironment(IEnvironmentProvider environmentProvider)
        {
            _environmentProvider = environmentProvider;
            return this;
        }

        /// <summary>
        /// Each Create makes a new handler, so services from separate calls share no connections.
        /// </summary>
        public IReactivateKeyService Create() => new ReactivateKeyService(_environmentProvider, new HttpClientHandler());
    }

    /// <summary>
    /// Asks the activation server to activate the key on this machine; false when it refuses or
    /// can't be reached.
    /// </summary>
    public class ReactivateKeyService : IReactivateKeyService
    {
        private readonly IEnvironmentProvider _environmentProvider;
        private readonly HttpMessageHandler _handler;

        public ReactivateKeyService(IEnvironmentProvider environmentProvider, HttpMessageHandler handler)
        {
            _environmentProvider = environmentProvider;
            _handler = handler;
        }

        public bool Reactivate(string key)
        {
            // Any environment other than Production goes to the staging server.
            var url = (_environmentProvider.GetEnvironment() == ApplicationEnvironment.Production
                          ? "https://activation.vendor.example/"
                          : "http://staging-activation.vendor.example/") + "reactivate";
            try
            {
                // A client is made per call, but passing false keeps the handler from being
                // disposed with it, so the injected handler stays usable for later calls. The
                // ten-second timeout ends a stalled request with an exception, which the catch
                // turns into false.
                using (var client = new HttpClient(_handler, false) { Timeout = TimeSpan.FromSeconds(10) })
                {
                    // Result blocks the caller until the answer arrives or the timeout fires.
                    var answer = client.PostAsync(url, new FormUrlEncodedContent(new Dictionary<string, string>
                    {
                        ["key"] = key,
                        ["machine"] = new SoftwareHashCalculator().Calculate()
                    })).Result;
                    return answer.IsSuccessStatusCode;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
