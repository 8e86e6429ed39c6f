/*
 * Tests MainViewModel with fakes in place of its offers and windows. A URL sent over the UrlSender
 * channel becomes a parse and then a download. A second host finds the address already taken.
 * Closing shows the exit offer only when its feature is on, each finished or failed download
 * raises DownloadEnded, a branded conversion brings up the remove-branding notice, and each
 * super-sale banner click opens a sale window. Helpers from EngineTests build the view model
 * (Main), serve pages (_server), run code on the UI thread (OnUi) and poll for conditions
 * (WaitFor). Offers, RemoveBrandingOffer and SuperSaleOffer count or record what would otherwise
 * be shown on screen.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using Common;
using Common.ViewModels;
using MiddleChain;
using Monetization.Payments;
using Monetization.ViewModels;
using Monetization.Wizards;
using Monetization.Wizards.Downloader;
using Monetization.Wizards.ExitOffer;
using VideoDownloader.Model.Conversion;
using VideoDownloader.Model.Enums;
using VideoDownloader.Models;
using VideoDownloader.Monetization.Packs;
using VideoDownloader.Services;
using VideoDownloader.TaskManagers;
using VideoDownloader.ViewModels.Packs.Factories;
using VideoDownloader.ViewModels;
using Xunit;

namespace VideoDownloader.Tests
{
    /// <summary>
    /// The main view model: addresses from the browser plug-in, the offers it makes, and closing.
    /// </summary>
    public class MainViewModelTests : EngineTests
    {
        /// <summary>
        /// Counts the two offers these tests trigger and runs each offer's callback straight away,
        /// as if the user had dismissed it. Every wizard property is null.
        /// </summary>
        internal class Offers : IMainModel
        {
            public int ExitOffers;
            public int ConversionOffers;
            public IPremiumPackSellingWizard PremiumPackSellingWizard => null;
            public IPremiumPackSellingWizard RemoveBrandingPackSellingWizard => null;
            public IPremiumPackSellingWizard PremiumConversionPackSellingWizard => null;
            public IPackThroughExitOfferSellingWizard PremiumPackThroughKingLevelSellingWizard => null;
            public IAlreadyHaveKeyWizard AlreadyHaveKeyWizard => null;
            public void ShowPremiumOffer() { }
            public void ShowRemoveBrandingOffer() { }
            public void ShowPremiumConversionOffer(string premiumFormat, Action restoreUnpremiumValue)
            {
                ConversionOffers++;
                restoreUnpremiumValue();
            }
            public void ShowKingLevelOffer(Action completed)
            {
                ExitOffers++;
                completed();
            }
            public void ShowAlreadyHaveKeyView() { }
        }

        /// <summary>
        /// Is both factory and wizard. Every CreateInstance returns this same object, so Started
        /// counts starts from every source. Completed ignores subscribers and never fires.
        /// </summary>
        private class RemoveBrandingOffer : IPremiumPackSellingWizardFactory, IPremiumPackSellingWizard
        {
            public int Started;
            public IPremiumPackSellingWizard CreateInstance(FvdPremiumPackPurchaseFormSource source) => this;
            public void Start() => Started++;
            public void StartWithBarrier() { }
            public event Action Completed { add { } remove { } }
        }

        /// <summary>
        /// The super-sale pack as Compose makes it; the sale window's view model stands for its window.
        /// </summary>
        private class SuperSaleOffer : FvdSuperSalePack
        {
            public readonly List<ViewModelBase> Windows = new List<ViewModelBase>();

            /// <summary>
            /// Only the state machine and options matter here; the other arguments are nulls or
            /// fixed values. Prices come from an extractor given a null settings string, which the
            /// prices test shows yields the default super-sale prices.
            /// </summary>
            public SuperSaleOffer(IFvdSuperSalePackStateMachine machine, RalsaBex.IOptions options)
                : base(null, new PaymentCheckerFactory(null, "supersalepack", null, DateTime.Today, "1.0", "fvd"), null, CultureInfo.InvariantCulture,
                    null, machine, new SingleDiscountPriceProvider(new LegacyPriceExtractor(null, "US", "SuperSale")), null, options)
            {
            }

            /// <summary>
            /// Instead of opening a window, builds the install view model from the given factory
            /// and keeps its current page. Each click therefore adds one entry the test can count.
            /// </summary>
            protected override void ShowInstallDialog(Func<Action<ViewModelBase>, IPackInstallViewModelsFactory> create, object owner) =>
                Windows.Add(new InstallPackMainViewModel(create).Current);
        }

        [Fact]
        public void AnAddressSentByTheBrowserPlugIn_IsParsed_AndTheChosenQualityDownloaded()
        {
            // A 64 KiB body lets the test compare the saved file byte for byte.
            var body = Bytes(64 * 1024);
            _server.Page("sent.html", "<html><head><title>Sent</title></head><body><video src=\"sent_360p.mp4\"></video></body></html>");
            _server.Add("sent_360p.mp4", "video/mp4", body);
            Main(_manager);

            // The host lives only for this block. The channel sends one UrlInfo over the
            // UrlSenderEndpoint binding and address, the way the browser plug-in would.
            using (var host = UrlSender.Host())
            {
                var factory = new ChannelFactory<IUrlSender>(UrlSenderEndpoint.Binding, new EndpointAddress(UrlSenderEndpoint.Address));
                factory.CreateChannel().Send(new MiddleChain.UrlInfo { url = _server.Url("sent.html") });
                factory.Close();
            }

            // Parsing runs asynchronously. This polls on the UI thread until a ParsingViewModel
            // exists and has produced its quality picker.
            WaitFor(() => OnUi(() => _manager.Tasks.OfType<ParsingViewModel>().FirstOrDefault()?.SelectViewModel) != null);
            var picker = Assert.IsType<QualitySelectViewModel>(_manager.Tasks.OfType<ParsingViewModel>().Single().SelectViewModel);
            picker.OnlyDownloadOption = true;
            picker.OutputFile.Directory = _folder;
            picker.FolderInfoService = new Disk(1e12);
            OnUi(() => picker.DownloadCommand.Execute(null));
            // After DownloadCommand, the parsing row is replaced by a single TaskViewModel. The
            // saved file takes its name from the page title, giving Sent.mp4.
            var row = Assert.IsType<TaskViewModel>(Assert.Single(_manager.Tasks));
            WaitFor(() => row.IsFinished);
            Assert.Equal(body, File.ReadAllBytes(Path.Combine(_folder, "Sent.mp4")));
        }

        /// <summary>
        /// The first host owns the endpoint address. The second one's State reads Closed, so
        /// opening it did not throw. Both using blocks still dispose their hosts.
        /// </summary>
        [Fact]
        public void ASecondStart_FindsTheAddressTaken_AndGoesOnWithoutIt()
        {
            using (UrlSender.Host())
            using (var second = UrlSender.Host())
                Assert.Equal(CommunicationState.Closed, second.State);
        }

        /// <summary>
        /// With the default feature, no exit offer is made and the close callback runs once. With
        /// Feature(true), the offer comes first and its completion lets the close go on, giving one
        /// offer and a second exit.
        /// </summary>
        [Fact]
        public void Closing_TheExitOfferIsMadeWhereItApplies_ThenTheProgramEnds()
        {
            var offers = new Offers();
            var exits = 0;

            Main(_manager, mainModel: offers).Close(() => exits++);
            Assert.Equal((0, 1), (offers.ExitOffers, exits));

            Main(_manager, new Feature(true), offers).Close(() => exits++);
            Assert.Equal((1, 2), (offers.ExitOffers, exits));
        }

        /// <summary>
        /// With ShowPopups on, a video with a 1024-byte body and one with a null body each raise
        /// DownloadEnded with their own popup type. The order of the two events is not fixed, so
        /// the toasts are sorted by title before comparing.
        /// </summary>
        [Fact]
        public void AFinishedAndAFailedDownload_EachAskForTheirToast()
        {
            _settings.ShowPopups = true;
            var main = Main(_manager);
            var toasts = new System.Collections.Concurrent.ConcurrentQueue<(string, Enums.PopupMessageType)>();
            main.DownloadEnded += (title, type, file, isLast) => toasts.Enqueue((title, type));

            OnUi(() =>
            {
                _manager.Add(Video("done.mp4", Bytes(1024)));
                _manager.Add(Video("gone.mp4", null));
            });

            WaitFor(() => toasts.Count == 2);
            Assert.Equal(new[] { ("done.mp4", Enums.PopupMessageType.TaskCompleted), ("gone.mp4", Enums.PopupMessageType.DownloadError) },
                toasts.OrderBy(toast => toast.Item1));
        }

        /// <summary>
        /// Only a conversion on the branded view model brings up the notice. A plain download
        /// there, or a conversion on the view model without the branding feature, shows nothing.
        /// The navigator's User action presses DownloadWithoutLogo, which must start the
        /// remove-branding offer exactly once.
        /// </summary>
        [Fact]
        public void ADownloadThatWillCarryTheLogo_ShowsTheRemoveBrandingNotice_WhoseInstallOpensTheOffer()
        {
            _server.Page("clip.html", "<html><head><title>Clip</title></head><body><video src=\"clip_360p.mp4\"></video></body></html>");
            var navigator = new WizardTests.Navigator();
            navigator.User = notice => ((IPaidFunctionalityAttentionPopupViewModel)notice).DownloadWithoutLogoCommand.Execute(null);
            var offer = new RemoveBrandingOffer();
            var branded = Main(_manager, navigator: navigator, brandingFeature: new Feature(true), removeBrandingWizards: offer);
            // A second DownloadManager, created on the UI thread, gives the unbranded view model
            // its own task list.
            var other = OnUi(() => new DownloadManager(_settings, _options));
            var unbranded = Main(other, navigator: navigator, removeBrandingWizards: offer);
            var last = (_settings.LastSelectedAction, _settings.LastSelectedConversion);
            void Download(MainViewModel main, TaskAction action)
            {
                OnUi(() => main.AddUrl(_server.Url("clip.html")));
                WaitFor(() => OnUi(() => main.DownloadManager.Tasks.OfType<ParsingViewModel>().FirstOrDefault()?.SelectViewModel) != null);
                var picker = (QualitySelectViewModel)main.DownloadManager.Tasks.OfType<ParsingViewModel>().Single().SelectViewModel;
                picker.FolderInfoService = new Disk(double.MaxValue);
                picker.OutputFile.Directory = null;
                picker.SelectedAction = action;
                picker.SelectedConversionType = ConversionType.AVI;
                picker.OutputFile.Directory = _folder;
                OnUi(() => picker.DownloadCommand.Execute(null));
                // Emptying the list means the next Download call finds only its own
                // ParsingViewModel; Single would throw if two were present.
                OnUi(() => main.DownloadManager.RemoveAll());
                // The picker keeps the choice for the next, also in the registry; the other tests' pickers start from theirs.
                (_settings.LastSelectedAction, _settings.LastSelectedConversion) = last;
                _settings.SaveToRegistry();
            }

            // A plain download on the branded view model and a conversion on the unbranded one.
            Download(branded, TaskAction.OnlyDownload);
            Download(unbranded, TaskAction.Convert);
            Assert.Empty(navigator.Shown);

            Download(branded, TaskAction.Convert);
            // Assert.Single fails if the notice was shown more than once.
            Assert.IsAssignableFrom<IPaidFunctionalityAttentionPopupViewModel>(Assert.Single(navigator.Shown));
            Assert.Equal(1, offer.Started);
        }

        /// <summary>
        /// The banner event fires once, when the view model shows the banner. Each click fires the
        /// form event and opens a new sale window, so two clicks give two starting pages and no
        /// install failure.
        /// </summary>
        [Fact]
        public void SuperSaleBanner_ShownThenClicked_OpensThePacksSaleWindow_AtEachClick()
        {
            var machine = new FvdSuperSalePackStateMachine();
            var funnel = new List<string>();
            machine.SuperSaleBannerOnMainWindowShown += (sender, args) => funnel.Add("banner");
            machine.PurchaseFormShownOnMainPageBanner += (sender, args) => funnel.Add("form");
            var pack = new SuperSaleOffer(machine, _options);
            var failures = 0;
            pack.InstallFailed += () => failures++;

            var main = Main(_manager, superSalePack: pack, superSaleMachine: machine);
            Assert.True(main.IsSuperSaleBannerVisible);
            main.SuperSaleCommand.Execute(null);
            main.SuperSaleCommand.Execute(null);

            Assert.Equal(new[] { "banner", "form", "form" }, funnel);
            Assert.Equal(2, pack.Windows.OfType<InstallPackStartingViewModel>().Count());
            Assert.Equal(0, failures);
        }
    }
}
