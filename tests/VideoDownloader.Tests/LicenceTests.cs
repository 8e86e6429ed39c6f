/*
 * Tests the licence path from key entry to the server's answer. Keys first pass local format
 * validators. Then a LicenseChecker built by Checker asks a status server through whichever
 * HttpClientHandler the test gives it. Managers and key setters record the outcome in an in-memory
 * Options. The handler is either AnsweringServer, which gives a fixed status and body, or
 * RefusingLicenceServer, which records each request URI. FixedEnvironment picks which status URL
 * is used. The start-up test also runs an HttpListener on a free loopback port and points the
 * premium-pack report at it through a config file beside the test binaries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Common.Mediator;
using Common.Statistics;
using Common.Tools;
using Common.Tools.HashCalculators;
using Common.Tools.License;
using Common.Tools.LicenseValidation;
using Common.Tools.LicenseValidation.LocalBannedKeyStorage;
using RalsaBex;
using RalsaBex.Models;
using Stubs.LicenceServer;
using VideoDownloader.Services.LicenseKeySetters;
using Xunit;

namespace VideoDownloader.Tests
{
    public class LicenceTests
    {
        /// <summary>
        /// A well-formed test value, not a key: the servers here refuse it.
        /// </summary>
        private const string WellFormedKey = "TEST-0000-0000";

        /// <summary>
        /// Replaces the network for any HttpClient built on it. Every request gets the same status
        /// and body, whatever its URL. A null body makes each send throw HttpRequestException
        /// instead, which is how the theory below models a server that cannot be reached.
        /// </summary>
        private class AnsweringServer : HttpClientHandler
        {
            private readonly HttpStatusCode _status;
            private readonly string _body;

            public AnsweringServer(HttpStatusCode status, string body)
            {
                _status = status;
                _body = body;
            }

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                if (_body == null) throw new HttpRequestException("unreachable");
                return Task.FromResult(new HttpResponseMessage(_status) { Content = new StringContent(_body) });
            }
        }

        /// <summary>
        /// Options as loaded at start-up; never written back, so the shared registry key keeps no test values.
        /// </summary>
        private static Options NewOptions(string key, bool activated)
        {
            var options = new Options { LicenseKey = key, SuperSalePackLicenseKey = "", PremiumPackActivated = activated };
            // Stops the runtime from running the Options finalizer for this instance, so whatever
            // that finalizer does never runs with test values.
            GC.SuppressFinalize(options);
            return options;
        }

        /// <summary>
        /// Wires one LicenseChecker from the given validator and a status checker. That status
        /// checker sends through the given handler for the chosen environment, which is Production
        /// unless the caller names another. The built-in banned-key storage and the "FVD" argument
        /// are also fixed. Only the validator, handler and environment vary between tests.
        /// </summary>
        private static LicenseChecker Checker(IValidator validator, HttpClientHandler server, ApplicationEnvironment environment = ApplicationEnvironment.Production) =>
            new LicenseChecker(validator,
                new LicenceStatusChecker(new ActivationChecker(new SoftwareHashCalculator(), server), new FixedEnvironment(environment)),
                new LocalBanKeyChecker(new FvdBuiltInBannedKeyStorage()), "FVD", new LicenseInvalidConditionManyPc());

        /// <summary>
        /// Premium checks use a collection holding both the premium and the super-sale key
        /// validators, on the same chain as Checker.
        /// </summary>
        private static LicenseChecker PremiumChecker(HttpClientHandler server) =>
            Checker(ValidatorsFactory.CreateValidatorsCollection(ValidatorsFactory.CreatePremiumPackKeyValidator(), ValidatorsFactory.CreateSuperSalePackKeyValidator()), server);

        /// <summary>
        /// Returns one environment on every call, so StatusServer_FollowsTheEnvironment controls
        /// which status URL the checker builds.
        /// </summary>
        private class FixedEnvironment : IEnvironmentProvider
        {
            private readonly ApplicationEnvironment _environment;
            public FixedEnvironment(ApplicationEnvironment environment) => _environment = environment;
            public ApplicationEnvironment GetEnvironment() => _environment;
        }

        /// <summary>
        /// A malformed key must be rejected before any request is made. A well-formed one reaches
        /// the status server. Because that server refuses it, Options keeps its empty keys and the
        /// premium flag stays off.
        /// </summary>
        [Fact]
        public void EnteredKey_MalformedRefusedOffline_WellFormedRefusedByServer_NothingActivated()
        {
            var server = new RefusingLicenceServer();
            var options = NewOptions("", false);
            var premiumChecker = PremiumChecker(server);
            // Guid.Empty as the user and an empty refresh action: this test asserts nothing about
            // statistics or refresh messages.
            var premiumManager = new PremiumPackLicenseManager(options, premiumChecker, new StatisticsCollectorBuilder(Guid.Empty).GetCollector(), () => { });
            var superSaleChecker = Checker(ValidatorsFactory.CreateSuperSalePackKeyValidator(), server);
            var superSaleManager = new SuperSalePackLicenseManager(options, superSaleChecker);
            // Each accessor pairs a checker with the setter that would store a key it accepts. The
            // two recorded requests asserted below show that the aggregate asks both accessors.
            var setter = new AggregatedLicenseKeySetter(new List<ILicenseAccessor>
            {
                new LicenseAccessor(premiumChecker, new PremiumPackLicenseKeySetter(options, premiumManager)),
                new LicenseAccessor(superSaleChecker, new SuperSalePackLicenseKeySetter(options, superSaleManager))
            });

            setter.SetLicenseKey("not a key");
            Assert.Empty(server.Requests);

            setter.SetLicenseKey(WellFormedKey);
            // Two requests, one per accessor, both to the production status host.
            Assert.Equal(new[] { "activation.vendor.example", "activation.vendor.example" }, server.Requests.ConvertAll(uri => uri.Host));
            Assert.Equal(("", "", false), (options.LicenseKey, options.SuperSalePackLicenseKey, options.PremiumPackActivated));
        }

        [Fact]
        public async Task StartUp_StoredActiveKeyRefused_FlagOff_DeactivationSent_RefreshMessageFirst()
        {
            // The deactivation report URL comes from configs/premiumPack.config under the base
            // directory, key premiumPackConfig.Production. Writing a loopback address there with a
            // free port lets the HttpListener below catch the report.
            var port = FreePort();
            var config = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "configs/premiumPack.config");
            Directory.CreateDirectory(Path.GetDirectoryName(config));
            File.WriteAllText(config, "<configuration><appSettings><add key=\"premiumPackConfig.Production\" value=\"http://127.0.0.1:" + port + "/\" /></appSettings></configuration>");
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            try
            {
                // GetContext blocks for the first request only. The task returns the path and the
                // form body joined by "?", for example
                // "/premiumPack.php?UserID=<guid>&PremiumPackDeactivated=True".
                var received = Task.Run(() =>
                {
                    var context = listener.GetContext();
                    var body = new StreamReader(context.Request.InputStream).ReadToEnd();
                    context.Response.Close();
                    return context.Request.Url.AbsolutePath + "?" + body;
                });
                var options = NewOptions(WellFormedKey, true);
                var flagAtRefresh = new List<bool>();
                // Records the flag's value at the moment the refresh message is delivered. The
                // expected [true] shows that the message goes out before the flag is cleared.
                Mediator<ViewModelMessage>.Instance.Register(_ => flagAtRefresh.Add(options.PremiumPackActivated), ViewModelMessage.RefreshPremiumPackLicence);
                var userId = Guid.NewGuid();
                var collector = new StatisticsCollectorBuilder(userId).WithStatisticsSender(StatisticsSenders.Instance.PremiumPack())
                    .SetPremiumPackDeactivationInfo().GetCollector();
                var manager = new PremiumPackLicenseManager(options, PremiumChecker(new RefusingLicenceServer()), collector,
                    () => Mediator<ViewModelMessage>.Instance.NotifyColleagues(ViewModelMessage.RefreshPremiumPackLicence));

                // The stored key is refused by the server, so the manager must report the licence
                // as invalid.
                Assert.False(manager.EnsureLicenseIsValid());

                Assert.False(options.PremiumPackActivated);
                Assert.Equal(new[] { true }, flagAtRefresh);
                // Waits at most five seconds. WhenAny returns the delay task if no report arrived,
                // and Assert.Same then fails rather than the await hanging.
                Assert.Same(received, await Task.WhenAny(received, Task.Delay(5000)));
                Assert.Equal("/premiumPack.php?UserID=" + userId + "&PremiumPackDeactivated=True", await received);
            }
            finally
            {
                // Closing the listener ends a GetContext that is still waiting. Deleting the
                // config removes the port written for this test.
                listener.Close();
                File.Delete(config);
            }
        }

        /// <summary>
        /// Only a 200 answer whose JSON has IsActivated true, with neither IsBanned nor
        /// ActivatedOnAnotherMachine set, counts as valid. All of these give an invalid key: an
        /// unreachable server (null body), an error status even with good JSON, a non-JSON body and
        /// an empty object.
        /// </summary>
        [Theory]
        [InlineData(HttpStatusCode.OK, null, false)]
        [InlineData(HttpStatusCode.InternalServerError, "{\"IsActivated\":true}", false)]
        [InlineData(HttpStatusCode.OK, "yes", false)]
        [InlineData(HttpStatusCode.OK, "{}", false)]
        [InlineData(HttpStatusCode.OK, "{\"IsActivated\":true,\"IsBanned\":true}", false)]
        [InlineData(HttpStatusCode.OK, "{\"IsActivated\":true,\"ActivatedOnAnotherMachine\":true}", false)]
        [InlineData(HttpStatusCode.OK, "{\"IsActivated\":true}", true)]
        public void Key_IsValidOnlyWhenTheServerSaysActivatedHere(HttpStatusCode status, string body, bool valid)
        {
            Assert.Equal(valid, PremiumChecker(new AnsweringServer(status, body)).CheckKey(WellFormedKey).IsKeyValid);
        }

        /// <summary>
        /// The first status request's full URL depends on the environment alone. Production uses
        /// the HTTPS host and staging uses its own host over plain HTTP, and both use the same
        /// path.
        /// </summary>
        [Theory]
        [InlineData(ApplicationEnvironment.Production, "https://activation.vendor.example/api/v1/status")]
        [InlineData(ApplicationEnvironment.Staging, "http://staging-activation.vendor.example/api/v1/status")]
        public void StatusServer_FollowsTheEnvironment(ApplicationEnvironment environment, string url)
        {
            var server = new RefusingLicenceServer();
            Checker(ValidatorsFactory.CreateSuperSalePackKeyValidator(), server, environment).CheckKey(WellFormedKey);
            Assert.Equal(url, server.Requests[0].ToString());
        }

        /// <summary>
        /// Null, empty, a space and a control character. The || makes the test fail if either
        /// validator accepts the key.
        /// </summary>
        [Theory]
        [InlineData(null)]
        [InlineData("")]
        [InlineData("AB CD")]
        [InlineData("AB\u0001CD")]
        public void MalformedKey_RefusedByBothValidators(string key)
        {
            Assert.False(ValidatorsFactory.CreatePremiumPackKeyValidator().Check(key) || ValidatorsFactory.CreateSuperSalePackKeyValidator().Check(key));
        }

        /// <summary>
        /// Binding port 0 lets the operating system choose a free loopback port. The probe is
        /// stopped straight away so that HttpListener can bind that same port.
        /// </summary>
        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }
}
