using System;
using System.Net.Http;
using Analytics;
using Newtonsoft.Json;

namespace Common.Experiments.RemoteDistribution
{
    /// <summary>
    /// Fetches the experiments' distribution as JSON from the experiments server.
    /// </summary>
    public class RemoteExperimentsProvider<T> where T : class
    {
        private readonly Uri _uri;
        private readonly HttpClient _httpClient;

        public RemoteExperimentsProvider(Uri uri, HttpClient httpClient, IAnalytics analytics)
        {
            _uri = uri;
            _httpClient = httpClient;
        }

        /// <summary>
        /// Waits for the answer; null when the server can't be reached or its answer can't be read.
        /// </summary>
        public T GetData()
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(_httpClient.GetStringAsync(_uri).Result);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
