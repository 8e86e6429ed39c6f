// Stand-in for the maker's update server. Pass it where the program takes its HttpClient
// (AppUpdater.HttpClient, RemoteContentRetriever.HttpClient). The update check answers with the
// version it is asked about, "no update", unless a test serves a newer one with Serve; every
// other request (the update window's settings) gets 404, so the program's embedded settings are
// used.
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Stubs.UpdateServer
{
    public class UpdateServerStandIn : HttpClientHandler
    {
        private Version _version;
        private Uri _downloadUrl;

        public void Serve(Version version, Uri downloadUrl)
        {
            _version = version;
            _downloadUrl = downloadUrl;
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var uri = request.RequestUri;
            if (!uri.AbsolutePath.EndsWith("/check"))
            {
                return Task.FromResult(new HttpResponseMessage(HttpStatusCode.NotFound));
            }
            var asked = uri.Query.TrimStart('?').Split('&').Select(pair => pair.Split('=')).First(pair => pair[0] == "version")[1];
            var answer = new JObject { ["version"] = _version?.ToString() ?? asked, ["url"] = _downloadUrl?.AbsoluteUri };
            return Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK)
            {
                Content = new StringContent(answer.ToString(), Encoding.UTF8, "application/json")
            });
        }
    }
}
