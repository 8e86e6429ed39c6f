using System;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using MiddleChain;
using Monetization.Wizards;
using Monetization.Wizards.Downloader;
using Monetization.Wizards.ExitOffer;
using VideoDownloader.Models;
using VideoDownloader.ViewModels;
using Xunit;

namespace VideoDownloader.Tests
{
    /// <summary>
    /// The main view model: addresses from the browser plug-in, and closing.
    /// </summary>
    public class MainViewModelTests : EngineTests
    {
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

        [Fact]
        public void AnAddressSentByTheBrowserPlugIn_IsParsed_AndTheChosenQualityDownloaded()
        {
            var body = Bytes(64 * 1024);
            _server.Page("sent.html", "<html><head><title>Sent</title></head><body><video src=\"sent_360p.mp4\"></video></body></html>");
            _server.Add("sent_360p.mp4", "video/mp4", body);
            Main(_manager);

            using (var host = UrlSender.Host())
            {
                var factory = new ChannelFactory<IUrlSender>(UrlSenderEndpoint.Binding, new EndpointAddress(UrlSenderEndpoint.Address));
                factory.CreateChannel().Send(new MiddleChain.UrlInfo { url = _server.Url("sent.html") });
                factory.Close();
            }

            WaitFor(() => OnUi(() => _manager.Tasks.OfType<ParsingViewModel>().FirstOrDefault()?.SelectViewModel) != null);
            var picker = Assert.IsType<QualitySelectViewModel>(_manager.Tasks.OfType<ParsingViewModel>().Single().SelectViewModel);
            picker.OnlyDownloadOption = true;
            picker.OutputFile.Directory = _folder;
            picker.FolderInfoService = new Disk(1e12);
            OnUi(() => picker.DownloadCommand.Execute(null));
            var row = Assert.IsType<TaskViewModel>(Assert.Single(_manager.Tasks));
            WaitFor(() => row.IsFinished);
            Assert.Equal(body, File.ReadAllBytes(Path.Combine(_folder, "Sent.mp4")));
        }

        [Fact]
        public void ASecondStart_FindsTheAddressTaken_AndGoesOnWithoutIt()
        {
            using (UrlSender.Host())
            using (var second = UrlSender.Host())
                Assert.Equal(CommunicationState.Closed, second.State);
        }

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
    }
}
