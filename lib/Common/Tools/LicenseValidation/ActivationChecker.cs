using System;
using System.Collections.Generic;
using System.Net.Http;
using Common.Tools.HashCalculators;
using Newtonsoft.Json;
using NLog;

namespace Common.Tools.LicenseValidation
{
    /// <summary>
    /// Asks an activation server about a key on this machine.
    /// </summary>
    public class ActivationChecker
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        private readonly SoftwareHashCalculator _softwareHashCalculator;
        private readonly HttpClientHandler _httpClientHandler;

        public ActivationChecker(SoftwareHashCalculator softwareHashCalculator, HttpClientHandler httpClientHandler)
        {
            _softwareHashCalculator = softwareHashCalculator;
            _httpClientHandler = httpClientHandler;
        }

        /// <summary>
        /// Posts the key, the product and this machine's hash as a form; the server answers with the
        /// key's status as JSON. A server that can't be reached, an answer other than success or a
        /// body that is not that JSON all read as "not activated".
        /// </summary>
        public ActivationValidatorResponseModel Check(Uri server, string key, string product)
        {
            try
            {
                using (var client = new HttpClient(_httpClientHandler, false) { Timeout = TimeSpan.FromSeconds(10) })
                {
                    var form = new FormUrlEncodedContent(new Dictionary<string, string>
                    {
                        { "key", key }, { "product", product }, { "hash", _softwareHashCalculator.Calculate() }
                    });
                    var response = client.PostAsync(server, form).Result.EnsureSuccessStatusCode();
                    return JsonConvert.DeserializeObject<ActivationValidatorResponseModel>(response.Content.ReadAsStringAsync().Result)
                           ?? new ActivationValidatorResponseModel();
                }
            }
            catch (Exception ex)
            {
                _logger.Warn("No answer on the key from " + server + ": " + ex.Message);
                return new ActivationValidatorResponseModel();
            }
        }
    }
}
