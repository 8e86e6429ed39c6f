using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Common.Tools.Web
{
    /// <summary>
    /// Tells the servers which program asks: every request carries the program's name and version
    /// as its User-Agent.
    /// </summary>
    public class ProgramIdentificatorHandler : HttpClientHandler
    {
        private static string _userAgent;

        public static void SetUserAgentValue(string application, string version)
        {
            _userAgent = application + "/" + version;
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            if (_userAgent != null)
            {
                request.Headers.UserAgent.TryParseAdd(_userAgent);
            }
            return base.SendAsync(request, cancellationToken);
        }
    }
}
