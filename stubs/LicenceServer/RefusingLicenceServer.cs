// Stand-in for the maker's licence and activation server (the server LicenceStatusChecker asks
// through ActivationChecker). It answers every request "not activated", so no key passes the
// check. Pass it where the program takes its HttpClientHandler (VideoDownloaderApp, ActivationChecker).
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Stubs.LicenceServer
{
    public class RefusingLicenceServer : HttpClientHandler
    {
        /// <summary>
        /// The addresses asked, in order.
        /// </summary>
        public readonly List<Uri> Requests = new List<Uri>();

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            lock (Requests) Requests.Add(request.RequestUri);
            return Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK)
            {
                Content = new StringContent("{\"IsActivated\":false,\"IsBanned\":false,\"ActivatedOnAnotherMachine\":false}", Encoding.UTF8, "application/json")
            });
        }
    }
}
