/*
 * Covers the windows the main window opens, through their view models. The options window saves
 * the proxy and limits into user settings and the download manager. Accounts and logins travel as
 * Mediator messages, and a login is requested by a page answering 401. A timed toast and the
 * history search are covered too. EngineTests supplies the settings, options, download manager,
 * local HTTP server, folder and the helpers Main, Parsing, OnUi and WaitFor.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Common.Mediator;
using FMDownloaderSDK;
using VideoDownloader.CustomControls;
using VideoDownloader.Enums;
using VideoDownloader.Model;
using VideoDownloader.Model.Enums;
using VideoDownloader.Model.Parsing;
using LoginResult = VideoDownloader.Model.Enums.LoginResult;
using VideoDownloader.Model.Conversion;
using VideoDownloader.Model.History;
using VideoDownloader.Model.TaskParameter;
using VideoDownloader.Settings;
using VideoDownloader.ViewModels;
using Xunit;
using ViewModelMessage = RalsaBex.ViewModelMessage;

namespace VideoDownloader.Tests
{
    /// <summary>
    /// The windows the main window opens, through their view models (WPF windows don't run here).
    /// </summary>
    public class WindowsTests : EngineTests
    {
        [Fact]
        public void Options_Saved_ANewUserSettingsReadsTheProxyAndTheLimits_TheQueueHasThem()
        {
            var closed = 0;
            // The close callback counts calls; saving must close the window exactly once.
            var options = new OptionsViewModel(_settings, _options, _manager, null, null, () => closed++, _applicationSettings, false)
            {
                ProxyEnabled = true, ProxyAddress = "proxy.test", ProxyPort = 8080, UseProxyAuthorization = true, ProxyUserLogin = "user", ProxyPassword = "secret"
            };
            // The speed named "2048" is applied as MaxSpeed 2048, as the assertions show.
            options.SelectedSpeed = options.LimitSpeeds.Single(speed => speed.Name == "2048");
            options.SelectedDownloadCount = "3";
            var notices = "";
            options.PropertyChanged += (sender, args) => notices += args.PropertyName + " ";
            // "no" and "manual" each raise one ProxyDisabled notice, two in all. notices holds
            // names separated by spaces, so Split counts them.
            options.SelectProxyCommand.Execute("no");
            options.SelectProxyCommand.Execute("manual");
            Assert.Equal(2, notices.Split(' ').Count(name => name == "ProxyDisabled"));

            // Saving writes the proxy and limits to user settings and applies them to the shared
            // download manager.
            options.SaveCommand.Execute(null);
            // Reset forces the next Instance to read back what was saved.
            UserSettings.Instance.Reset();

            var read = UserSettings.Instance;
            Assert.True(read.ProxyEnabled);
            Assert.Equal(("proxy.test", 8080, "user", "secret", true), (read.Proxy.Address, read.Proxy.Port, read.Proxy.Login, read.Proxy.Password, read.Proxy.AuthorizationRequired));
            Assert.Equal(("2048", 2048, 3), (_manager.MaxSpeedString, _manager.MaxSpeed, _manager.MaxDownloads));
            Assert.Equal((2048, 3), (read.MaxDownloadSpeed, read.MaxDownloads));
            Assert.Equal(1, closed);
        }

        [Fact]
        public void Options_TheSavedDownloadCount_ShowsInTheMainWindowsPicker()
        {
            var main = Main(_manager);
            // Options made by the main view model share its speed-limit panel, so the saved count
            // shows there.
            var options = main.CreateOptionsViewModel(() => { });
            options.SelectedDownloadCount = "3";

            options.SaveCommand.Execute(null);

            Assert.Equal("3", main.SpeedLimitViewModel.SelectedCount);
        }

        [Fact]
        public void Options_AnAccountAdded_IsKeptForItsSite_SaveAndCancelCloseTheDropOut()
        {
            var closing = "";
            // The handlers append in the order the messages arrive, so "confirmed cancelled" shows
            // that save and cancel each sent their own message.
            Mediator<ViewModelMessage>.Instance.Register(args => closing += "confirmed ", ViewModelMessage.AddAccountConfirmed);
            Mediator<ViewModelMessage>.Instance.Register(args => closing += "cancelled", ViewModelMessage.AddAccountCancelled);
            _settings.Accounts.Clear();
            var credentials = new OptionsViewModel(_settings, _options, _manager, null, null, null, _applicationSettings, false).Credentials;
            var edit = credentials.EditAccount;

            edit.Site = SiteID.Facebook;
            edit.Login = "user";
            edit.Password = "secret";
            edit.SaveCommand.Execute(null);
            // Editing after the save, then cancelling, must leave the saved account untouched and
            // empty the edit's login.
            edit.Login = "other";
            edit.CancelCommand.Execute(null);

            var account = Assert.Single(_settings.Accounts);
            Assert.Equal(("user", "secret", SiteID.Facebook), (account.Login, account.Password, account.Site));
            Assert.Equal(new[] { account }, credentials.Accounts);
            // LastSelectedAccountType remembers the site of the account just added.
            Assert.Equal(("confirmed cancelled", "", SiteID.Facebook), (closing, edit.Login, _settings.LastSelectedAccountType));
            _settings.Accounts.Clear();
        }

        [Fact]
        public void Login_EmptyIsRefused_CancelIsSent_ALoginOkKeepsTheAccountWithItsPassword()
        {
            object sent = null, cancelled = null;
            Mediator<ViewModelMessage>.Instance.Register(account => sent = account, ViewModelMessage.LoginIntoAccountOnLogin);
            Mediator<ViewModelMessage>.Instance.Register(args => cancelled = "cancelled", ViewModelMessage.CancelLoggingInOnLogin);
            _settings.Accounts.Clear();
            var login = new LoginViewModel(_settings, SiteID.Youtube) { Login = "user" };

            // With no password, the error is shown and no login message is sent.
            login.DownloadCommand.Execute(null);
            Assert.True(login.ErrorLoginVisibility);
            Assert.Null(sent);

            login.PasswordString = "secret";
            login.DownloadCommand.Execute(null);
            // Cancelling sends the cancel message and stops the logging-in state.
            login.CancelCommand.Execute(null);
            Assert.Equal("cancelled", cancelled);
            Assert.False(login.IsLoggingIn);

            // The third attempt sends the Account with its password through the Mediator.
            login.DownloadCommand.Execute(null);
            var account = Assert.IsType<Account>(sent);
            Assert.Equal(("user", "secret", SiteID.Youtube), (account.Login, account.Password, account.Site));
            // The login window then closes itself, which needs WPF.
            Record.Exception(() => Mediator<ViewModelMessage>.Instance.NotifyColleagues(ViewModelMessage.KeyboardLoginResult, LoginResult.LoginOk));

            // After LoginOk, the account with its password is in the registry, as a re-read
            // instance shows.
            UserSettings.Instance.Reset();
            var saved = Assert.Single(UserSettings.Instance.Accounts);
            Assert.Equal(("user", "secret", SiteID.Youtube), (saved.Login, saved.Password, saved.Site));
            // Cleared and saved, so later tests reading the shared registry find no account.
            UserSettings.Instance.Accounts.Clear();
            UserSettings.Instance.SaveToRegistry();
        }

        [Fact]
        public void Login_APageAnswering401_EndsAsAPrivateVideo_TheLoginOfItsSiteShowsTheStandInsAnswer()
        {
            // The local server answers this page with 401, which ends the parse as a private
            // video.
            _server.Status("private.html", 401);
            var main = Main(_manager);
            LoginViewModel login = null;
            main.LoginRequested += viewModel => login = viewModel;
            var row = Parsing(_server.Url("private.html"));
            row.SiteID = SiteID.Facebook;

            // The manager works on the UI thread, so the row is added there. The login request
            // then arrives through LoginRequested.
            OnUi(() => _manager.Add(row));
            WaitFor(() => login != null);
            Assert.Equal(("Private video", "Log in to Facebook"), (row.Error.ToString(), login.WindowTitle));

            login.Login = "user";
            login.PasswordString = "secret";
            login.DownloadCommand.Execute(null);
            // The login is sent to the application's server, which fails here, so the server error
            // shows and logging in stops.
            Assert.True(login.AppServerErrorVisibility);
            Assert.False(login.IsLoggingIn);
        }

        [Fact]
        public void Toast_AsksToCloseAfterItsTime()
        {
            // A 50 ms lifetime makes the toast ask to close soon after Show.
            var toast = new PopupMessageViewModel(PopupMessageType.TaskCompleted, "video", TimeSpan.FromMilliseconds(50), null);
            var closing = new ManualResetEventSlim();
            toast.CloseRequest += sender => closing.Set();

            toast.Show();

            Assert.True(closing.Wait(TimeSpan.FromSeconds(5)));
            Assert.True(toast.IsClosed);
        }

        [Fact]
        public void History_FindsOnlyTheItemsWhoseTitleHoldsTheText()
        {
            // The history file lives in the test's folder, so each test starts with an empty
            // history.
            var history = new History(Path.Combine(_folder, "History.dat"));
            foreach (var title in new[] { "Cats at home", "A dog" })
            {
                var quality = new QualityInfo { m_url = _server.Url(title), m_qualityID = 1 };
                var info = new SingleVideoInfo { m_url = _server.Url(title + ".html"), m_title = title };
                var link = new Link(quality, TimeSpan.FromSeconds(1));
                var result = new VideoSelectionResult(info, link, Path.Combine(_folder, title + ".mp4"), TaskAction.OnlyDownload, OutputType.FromLink(link),
                    TimeSpan.FromSeconds(1), PersistentParameters.NotPersistent, false, false);
                history.Add(new HistoryItem(new TaskInfo(result, false, false), null));
            }

            Assert.Equal(2, history.Items.Count);
            // Find ignores case and the leading space: " cAT" matches only "Cats at home". An
            // empty search finds nothing.
            Assert.Equal("Cats at home", Assert.Single(history.Find(" cAT")).Title);
            Assert.Empty(history.Find(""));
        }
    }
}
