/*
 * Covers split-test setup. A remote provider fetches the experiments distribution through an
 * in-process HTTP handler, and the service either rolls each test's group or reads the stored one.
 * Rolled groups are stored under a registry key unique to each test instance, and the service is
 * then published through the static SplitTests. Start wires everything as the app does, with event
 * handlers collecting which tests were rolled, finished or initialized, and with which group.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Analytics.Events.FVC.SplitTests.YouTubeParsingLibraryUsage;
using Common.Experiments.RemoteDistribution;
using Common.Experiments.Tools;
using Common.Tools;
using SplitTesting;
using SplitTesting.Tests;
using Toggling.Experiments;
using Xunit;

namespace VideoDownloader.Tests
{
    /// <summary>
    /// The experiments server is a handler in the client given to the provider; groups are kept
    /// under a registry key of this test's own.
    /// </summary>
    public class SplitTestingTests : IDisposable
    {
        /// <summary>
        /// AdvancedCrossSale puts all weight on Sale, so the roll is certain.
        /// YouTubeParsingLibraryUsage carries a forced group, which makes the service treat it as
        /// finished.
        /// </summary>
        private const string Distribution =
            "{\"experiments\":{\"AdvancedCrossSale\":{\"groups\":{\"Control\":0,\"Sale\":1}},\"YouTubeParsingLibraryUsage\":{\"forcedGroup\":\"Disabled\"}}}";

        private class ExperimentsServer : HttpMessageHandler
        {
            private readonly string _answer;

            public ExperimentsServer(string answer) { _answer = answer; }

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                // A null answer stands for an unreachable server: every request fails the way a
                // network error would.
                if (_answer == null)
                    throw new HttpRequestException("unreachable");
                return Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(_answer, Encoding.UTF8) });
            }
        }

        /// <summary>
        /// The GUID suffix gives each test instance its own key, so stored groups never carry over
        /// between tests. Dispose removes the key.
        /// </summary>
        private readonly string _registryPath = @"SOFTWARE\Dravoto\Tests\SplitTesting" + Guid.NewGuid().ToString("N");
        private readonly List<string> _rolled = new List<string>();
        private readonly List<string> _finished = new List<string>();
        private readonly Dictionary<string, string> _initialized = new Dictionary<string, string>();

        public void Dispose()
        {
            Regedit.RemoveCurrentUserSubkeyTree(_registryPath);
        }

        /// <summary>
        /// Wired as VideoDownloaderApp.InitializeSplitTests wires it.
        /// </summary>
        private void Start(string distribution)
        {
            var provider = new RemoteExperimentsProvider<ExperimentDistributionData>(new Uri("https://experiments.vendor.example/api/v1/fvd"),
                new HttpClient(new ExperimentsServer(distribution)), null);
            var service = new SplitTestingService(new RegistryBasedVariantStorage(new Regedit(Hive.CurrentUser, _registryPath)),
                provider, new OrdinaryRandom());
            // Handlers are attached before Initialize, which raises the events, so none are
            // missed.
            service.SplitTestInitialized += splitTest => _initialized[splitTest.Identifier] = splitTest.CurrentGroup.GroupName;
            service.SplitTestRolledFirstTime += splitTest => _rolled.Add(splitTest.Identifier);
            service.SplitTestFinished += splitTest => _finished.Add(splitTest.Identifier);
            service.AddSplitTest<AdvancedCrossSaleSplitTest>();
            service.AddSplitTest<YouTubeParsingLibraryUsageSplitTest>();
            service.Initialize();
            // Replaces the static service, so after a second Start, SplitTests answers from the
            // newer service.
            SplitTests.InitWith(service);
        }

        [Fact]
        public void NewUser_RolledOnceAndStored_SecondStartReadsStoredGroup()
        {
            Start(Distribution);

            Assert.Equal(new[] { "AdvancedCrossSale" }, _rolled);
            Assert.Equal("Sale", SplitTests.GetSplitTestGroupFor<AdvancedCrossSaleSplitTest>().GroupName);
            using (var session = new Regedit(Hive.CurrentUser, _registryPath).OpenReadonlySession())
                Assert.Equal("Sale", session.GetValue("AdvancedCrossSale"));

            _rolled.Clear();
            // The second start moves all weight to Control. The stored Sale must still win, and no
            // roll may happen.
            Start(Distribution.Replace("\"Control\":0,\"Sale\":1", "\"Control\":1,\"Sale\":0"));

            Assert.Empty(_rolled);
            Assert.Equal("Sale", _initialized["AdvancedCrossSale"]);
        }

        [Fact]
        public void FinishedTest_TakesForcedGroup()
        {
            Start(Distribution);

            Assert.Equal(new[] { "YouTubeParsingLibraryUsage" }, _finished);
            Assert.Equal("Disabled", SplitTests.GetSplitTestGroupFor<YouTubeParsingLibraryUsageSplitTest>().GroupName);
        }

        [Fact]
        public void ServerUnreachable_EveryTestGetsItsDefaultGroup()
        {
            // With the fetch failing, nothing is rolled or stored, and each test reports its
            // default group.
            Start(null);

            Assert.Empty(_rolled);
            Assert.Equal(new Dictionary<string, string> { ["AdvancedCrossSale"] = "Control", ["YouTubeParsingLibraryUsage"] = "Enabled" }, _initialized);
            Assert.False(new Regedit(Hive.CurrentUser, _registryPath).KeyExists("AdvancedCrossSale"));
        }
    }
}
