/*
 * Opens a video page URL in two background stages and reports the outcome through the IsOpened
 * event and Mediator status messages. Open starts the open worker, which polls a parser until it
 * finishes. Its completion maps the parser error code to a ParsingResult, and HandleOpeningResult
 * then starts the detect worker, retries with the next saved account through Reopen, or raises
 * IsOpened. The detect stage fills Links and Duration before IsOpened reports success. Cancel
 * stops the busy worker, and a cancelled worker is set to null so Open builds fresh ones. Account
 * retry state lives in _accountCounter, _isPrivateVideo and _isNotSavedAccount.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading;
using Common;
using FMDownloaderSDK;
using FMDownloader;
using VideoDownloader.Enums;
using VideoDownloader.Mediator;
using VideoDownloader.Properties;

namespace VideoDownloader.Models
{
    public sealed class MediaFile
    {
        /// <summary>
        /// Parser error codes: bit 128 marks a network failure and bit 64 a parsing failure. Each
        /// code from 65 to 73 carries the 64 bit and is matched exactly in OpenCompleted.
        /// </summary>
        private const uint NetErrorFlag = 128u;
        private const uint ParsingErrorFlag = 64u;
        private const uint ExtractorUndefinedError = 65u;
        private const uint NoImplementationError = 66u;
        private const uint NoLinksError = 67u;
        private const uint ParsingFailedError = 68u;
        private const uint NotPermittedError = 69u;
        private const uint ConfirmationError = 70u;
        private const uint AuthorizationError = 71u;
        private const uint InvalidRegionError = 72u;
        private const uint MtvFullEpisodeStreamsError = 73u;

        private IParser _parser;
        private IDetector _detector;
        private AbstractInfo _videoInfo;
        private string _url;
        private string _imageUrl;

        private readonly List<Account> _youtubeAccounts;
        private readonly List<Account> _facebookAccounts;
        private readonly List<Account> _nicovideoAccounts;
        /// <summary>
        /// Index into the account list of the current Site, advanced by GetNextLoginPassword so the
        /// saved accounts are tried in order.
        /// </summary>
        private int _accountCounter;
        /// <summary>
        /// Set by Reopen; true when the account came from the caller rather than the saved lists,
        /// which switches OpenCompleted to the NewAccount results and stops rotation.
        /// </summary>
        private bool _isNotSavedAccount;
        /// <summary>
        /// Set on a login-related parser error or by Reopen; on a later success it makes
        /// OpenCompleted post LogginSuccess.
        /// </summary>
        private bool _isPrivateVideo;
        private Account _currentAccount;
        private int _notSuccessfulLoginAttemptCounter;
        private BackgroundWorker _openWorker;
        private BackgroundWorker _detectWorker;
        /// <summary>
        /// Substrings that MakeSafeName replaces with an underscore in titles.
        /// </summary>
        private readonly string[] _illegalChars = { ",", "|", "&", "*", "{", "\"", @"\", ":", "<", ">", "?", "/" };
        /// <summary>
        /// Blocks a second Reopen until OpenCompleted clears it at the end of the next open.
        /// </summary>
        private bool _isInReopen;
        /// <summary>
        /// Bounding box that FitImage scales covers into, keeping their aspect ratio.
        /// </summary>
        private readonly Size _maxThumbnailSize = new Size(64, 48);

        public bool IsParsingCancelled { get; private set; }

        public MediaFile()
        {
            _youtubeAccounts = UserSettings.Instance.YoutubeAccounts;
            _facebookAccounts = UserSettings.Instance.FacebookAccounts;
            _nicovideoAccounts = UserSettings.Instance.NicovideoAccounts;
            Links = new List<Link>();
            IsParsingCancelled = false;
            Site = SiteID.Invalid;
            // A blank 32x32 cover stands until SetCover replaces it after a successful open; both
            // workers are built here so Open can start at once.
            Cover = new Bitmap(32, 32);
            InitializeOpenDetectWorkers();
        }

        public Bitmap Cover { get; set; }

        public string Title { get; set; }

        public List<Link> Links { get; private set; }

        public TimeSpan Duration { get; set; }

        public SiteID Site { get; private set; }

        public bool IsAdult { get; private set; }

        public string URL { get { return _url; } }

        public AbstractInfo VideoInfo { get { return _videoInfo; } }

        public void Open(string url)
        {
            Mediator.Mediator.Instance.NotifyColleagues(ViewModelMessage.MediaFileStatusChanged, MediaFileStatus.Opening);
            _url = url;
            // A cancel drops the workers; they are made again for the next open.
            if (_openWorker == null || _detectWorker == null) InitializeOpenDetectWorkers();
            // RunWorkerAsync throws on a busy worker, so a second Open must wait until the first
            // finishes or is cancelled.
            _openWorker.RunWorkerAsync();
        }

        public void Cancel()
        {
            // The open worker is checked first; the detect worker is only started from the open
            // worker's completion handler.
            if (_openWorker != null && _openWorker.IsBusy)
            {
                // The parser is told to stop alongside the worker; the worker's loop itself exits
                // on CancellationPending.
                _parser.Cancel();
                _openWorker.CancelAsync();
            }
            else if (_detectWorker != null && _detectWorker.IsBusy)
            {
                _detectWorker.CancelAsync();
            }
        }

        public delegate void IsOpenedEventHandler(object sender, ParsingResult result);
        public event IsOpenedEventHandler IsOpened;
        private void OnOpen(ParsingResult res)
        {
            // The handler is copied first so an unsubscribe between the null check and the call
            // cannot leave it null.
            var handler = IsOpened;
            if (handler != null) handler(this, res);
        }

        /// <summary>
        /// Creates workers for opening and detecting.
        /// </summary>
        private void InitializeOpenDetectWorkers()
        {
            _openWorker = new BackgroundWorker();
            _openWorker.DoWork += OpenWorkerDoWork;
            _openWorker.RunWorkerCompleted += OpenWorkerRunWorkerCompleted;
            _openWorker.WorkerSupportsCancellation = true;

            _detectWorker = new BackgroundWorker();
            _detectWorker.DoWork += DetectWorkerDoWork;
            _detectWorker.RunWorkerCompleted += DetectWorkerRunWorkerCompleted;
            _detectWorker.WorkerSupportsCancellation = true;
        }

        #region Workers Functions

        private void OpenWorkerDoWork(object sender, DoWorkEventArgs e)
        {
            // Each run makes a new parser, replacing any that Reopen made; the detect stage later
            // reads MediaInfo from this instance.
            _parser = new HtmlParser(_url);
            _parser.Open();

            while (!_parser.isCompleted && !_openWorker.CancellationPending) Thread.Sleep(100);
            // A requested cancel wins even when the parser also completed, and the completion
            // handler then sees e.Cancelled.
            if (_openWorker.CancellationPending) e.Cancel = true;
        }

        private void OpenWorkerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            ParsingResult result;

            // The completion handler runs on the synchronization context captured by
            // RunWorkerAsync, so HandleOpeningResult and the Mediator messages follow on that
            // thread.
            if (e.Cancelled)
            {
                Trace.WriteLine("Parser open cancelled.");
                // A cancelled open drops the worker; the next Open or Reopen makes new workers.
                _openWorker = null;
                _parser = null;
                result = ParsingResult.CancelParsing;
            }
            else
            {
                Trace.WriteLine("Parser open completed");
                // OpenCompleted maps the parser error code and media info to a result, filling
                // Title, Site and Cover on success.
                result = OpenCompleted();
            }

            Trace.WriteLine("Working on opening result");
            HandleOpeningResult(result);
        }

        private void ParseLinks()
        {
            Trace.WriteLine("Detector open started");
            // The detect worker reads _parser.MediaInfo, so the parser from the open stage must
            // still be set when it runs.
            _detector = new Detector();
            _detectWorker.RunWorkerAsync();
        }

        private void DetectWorkerDoWork(object sender, DoWorkEventArgs e)
        {
            // The worker thread takes the configured culture so culture-dependent work inside the
            // detector matches the app setting.
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(SystemSettings.Instance.Culture);
            Thread.CurrentThread.CurrentCulture = new CultureInfo(SystemSettings.Instance.Culture);
            // The as-cast hands the detector null when the parsed info is not a SingleVideoInfo.
            _detector.Open(_parser.MediaInfo as SingleVideoInfo, DetectMode.All);
            while (!_detector.isCompleted && !_detectWorker.CancellationPending) Thread.Sleep(100);
            if (_detectWorker.CancellationPending) e.Cancel = true;
        }

        private void DetectWorkerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A cancelled detect stage reports CancelParsing straight to IsOpened and drops the
            // detector and its worker; Open rebuilds the worker.
            if (e.Cancelled)
            {
                Trace.WriteLine("Detector open cancelled");
                _detector = null;
                _detectWorker = null;
                OnOpen(ParsingResult.CancelParsing);
            }
            else
            {
                Trace.WriteLine("Working on parsing result");
                HandleParsingResult();
            }

        }

        #endregion

        /// <summary>
        /// Walks the saved accounts of the current Site in list order, one per call; returns null
        /// once the list is exhausted or for any other site. _accountCounter is shared by all three
        /// lists and never reset here.
        /// </summary>
        private Account GetNextLoginPassword()
        {
            Account account = null;

            switch (Site)
            {
                case SiteID.Youtube:
                    // Example: with two YouTube accounts and the counter at 0, calls return the
                    // first account, then the second, then null with the counter left at 2.
                    if (_accountCounter < _youtubeAccounts.Count)
                    {
                        account = _youtubeAccounts[_accountCounter];
                        _accountCounter++;
                    }
                    break;
                case SiteID.Facebook:
                    if (_accountCounter < _facebookAccounts.Count)
                    {
                        account = _facebookAccounts[_accountCounter];
                        _accountCounter++;
                    }
                    break;
                case SiteID.NicoVideo:
                    if (_accountCounter < _nicovideoAccounts.Count)
                    {
                        account = _nicovideoAccounts[_accountCounter];
                        _accountCounter++;
                    }
                    break;
            }

            return account;
        }

        private ParsingResult OpenCompleted()
        {
            // Cleared before anything else so the Reopen that HandleOpeningResult starts for
            // ChangingPassword is not dropped.
            _isInReopen = false;

            Thread.CurrentThread.CurrentCulture = new CultureInfo(SystemSettings.Instance.Culture);
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(SystemSettings.Instance.Culture);
            uint error = _parser.Error;


            if (error != 0)
            {
                // The network bit wins over any parsing code: 200 (128+64+8) gives
                // InternetProblems. A nonzero code with neither bit, such as 32, falls through to
                // reading the media info.
                if ((error & NetErrorFlag) != 0)          return ParsingResult.InternetProblems;
                if ((error & ParsingErrorFlag) != 0)
                {
                    // Codes are compared exactly; any other value with the 64 bit, such as 64 or
                    // 74, reaches default and gives Failed.
                    switch (error)
                    {
                        case ExtractorUndefinedError:
                        case NoImplementationError:
                            return ParsingResult.AnotherSite;
                        case InvalidRegionError:
                            return ParsingResult.InvalidRegionError;
                        case MtvFullEpisodeStreamsError:
                            return ParsingResult.MTVFullEpisodes;
                        case NoLinksError:
                            return ParsingResult.NoLinks;
                        case ParsingFailedError:
                            return ParsingResult.Failed;
                        case NotPermittedError:
                        case ConfirmationError:
                        case AuthorizationError:
                            // The three login-related codes mark the video private and announce a
                            // login attempt. Site is set from the parser because
                            // GetNextLoginPassword picks its account list by Site.
                            _isPrivateVideo = true;
                            Mediator.Mediator.Instance.NotifyColleagues(ViewModelMessage.MediaFileStatusChanged, MediaFileStatus.LoggingIn);
                            Site = _parser.CurrentSite;

                            // A caller-supplied account is not rotated: NotPermitted yields
                            // NewAccountFailed and the other two codes
                            // NewAccountRightNotThisVideo, which HandleOpeningResult turns into
                            // login messages.
                            if (_isNotSavedAccount)
                            {
                                return (error == NotPermittedError) 
                                    ? ParsingResult.NewAccountFailed 
                                    : ParsingResult.NewAccountRightNotThisVideo;
                            }

                            // ChangingPassword makes HandleOpeningResult reopen with this account;
                            // once the list runs out, or when it holds none, the result is
                            // SavedAccountsLoginFailed.
                            _currentAccount = GetNextLoginPassword();

                            if (_currentAccount != null) return ParsingResult.ChangingPassword;
                            return ParsingResult.SavedAccountsLoginFailed;
                        default:
                            return ParsingResult.Failed;
                    }
                }
            }

            _videoInfo = _parser.MediaInfo;
            // Reached on success or on a nonzero code with neither flag bit; missing media info
            // gives Failed.
            if (_videoInfo == null) return ParsingResult.Failed;
            // Example: a title "A/B: C?" becomes "A_B_ C_"; an empty or blank result falls back to
            // the shared untitled text.
            Title = MakeSafeName(_videoInfo.m_title);
            if (string.IsNullOrWhiteSpace(Title)) Title = DravotoCommon.Untitled;
            _imageUrl = _videoInfo.m_thumbnail;
            Trace.WriteLine("Ссылка на thumbnail: {0}", _imageUrl ?? "null");
            // Site is taken from the media info here, replacing any value set from the parser
            // during a login retry.
            Site = _parser.MediaInfo.m_siteID;
            IsAdult = Site.IsAdult();
            // SetCover may download the thumbnail on the thread running this handler before the
            // result is returned.
            SetCover();
            // LogginSuccess is only posted when a login was involved for this media file.
            if (_isPrivateVideo) Mediator.Mediator.Instance.NotifyColleagues(ViewModelMessage.MediaFileStatusChanged,
                                                                                        MediaFileStatus.LogginSuccess);
            // NewAccountSuccess lets HandleOpeningResult tell the login flow before link detection
            // starts.
            return _isNotSavedAccount ? ParsingResult.NewAccountSuccess : ParsingResult.Success;
        }

        private void SetCover()
        {
            // With adult thumbnails hidden and an adult site, the bundled placeholder is used and
            // nothing is downloaded.
            Bitmap sourceCover = UserSettings.Instance.HideAdultThumbs && IsAdult ? Resources.safe_preview : LoadImage(_imageUrl);
            Cover = FitImage(sourceCover);
        }

        private Bitmap FitImage(Bitmap sourceThumbnail)
        {
            // A missing image, from an empty URL or a failed download, is replaced by the bundled
            // no-image picture.
            if(sourceThumbnail == null) sourceThumbnail = Resources.noImg;
            Size size = sourceThumbnail.Size;

            // Width is fitted first, then height, each keeping the aspect ratio with truncation.
            // Example: 120x90 becomes 64x48, and 100x200 becomes 64x128, then 24x48. An image
            // within 64x48, such as 32x32, keeps its size.
            if (sourceThumbnail.Width > _maxThumbnailSize.Width)
            {
                size = sourceThumbnail.Size;
                size.Width = _maxThumbnailSize.Width;
                size.Height = (int) (((double) _maxThumbnailSize.Width/(double) sourceThumbnail.Width)* sourceThumbnail.Height);
            }

            if(size.Height > _maxThumbnailSize.Height)
            {
                Size newSize = size;
                newSize.Height = _maxThumbnailSize.Height;
                newSize.Width = (int) (((double) _maxThumbnailSize.Height/(double) size.Height)* size.Width);
                size = newSize;
            }

            // ThumbnailCallback only fills the required abort-callback parameter and returns true.
            return sourceThumbnail.GetThumbnailImage(size.Width, size.Height, (ThumbnailCallback), IntPtr.Zero) as Bitmap;
        }

        private bool ThumbnailCallback()
        {
            return true;
        }

        /// <summary>
        /// Manage sent ParsingResult from method OpenCompleted().
        /// </summary>
        /// <param name="result">ParsingResult message</param>
        private void HandleOpeningResult(ParsingResult result)
        {
            switch (result)
            {
                // Success posts GettingInfo and starts detection; IsOpened is raised later by the
                // detect stage, not here.
                case ParsingResult.Success:
                    Mediator.Mediator.Instance.NotifyColleagues(ViewModelMessage.MediaFileStatusChanged, MediaFileStatus.GettingInfo);
                    ParseLinks();
                    break;
                // A caller-supplied account worked, so the login flow is told before detection
                // starts.
                case ParsingResult.NewAccountSuccess:
                    Mediator.Mediator.Instance.NotifyColleagues(ViewModelMessage.LoginCompleted, LoginResult.Success);
                    ParseLinks();
                    break;
                // Both new-account outcomes tell the login flow and report CancelParsing to
                // IsOpened rather than a failure result.
                case ParsingResult.NewAccountRightNotThisVideo:
                    Trace.WriteLine("New account is correct  but video is not available");
                    Mediator.Mediator.Instance.NotifyColleagues(ViewModelMessage.LoginCompleted, LoginResult.CorrectAccountVideoUnavailable);
                    OnOpen(ParsingResult.CancelParsing);
                    break;
                case ParsingResult.NewAccountFailed:
                    Trace.WriteLine("New account failed. Sending to login window");
                    Mediator.Mediator.Instance.NotifyColleagues(ViewModelMessage.LoginCompleted, LoginResult.IncorrectAccount);
                    OnOpen(ParsingResult.CancelParsing);
                    break;
                case ParsingResult.CancelParsing:
                    Trace.WriteLine("Pasring cancelled.");
                    OnOpen(ParsingResult.CancelParsing);
                    break;
                // Retry with the next saved account; false keeps it marked as saved, so rotation
                // continues on further login errors.
                case ParsingResult.ChangingPassword:
                    Trace.WriteLine("Try open with next saved account");
                    Reopen(URL, _currentAccount, _parser.CurrentSite, false);
                    break;
                // Remaining results, such as InternetProblems, NoLinks, Failed and
                // SavedAccountsLoginFailed, go straight to IsOpened; with a caller-supplied
                // account, a LoginCompleted message is sent first.
                default:
                    if (_isNotSavedAccount) Mediator.Mediator.Instance.NotifyColleagues(ViewModelMessage.LoginCompleted, LoginResult.Success);
                    OnOpen(result);
                    break;
            }
        }

        /// <summary>
        /// Make file name safe
        /// </summary>
        /// <param name="name">File name</param>
        /// <returns>Safe file name</returns>
        private string MakeSafeName(string name)
        {
            
            if (string.IsNullOrEmpty(name))
                return string.Empty;
            // Each substring is replaced wherever it occurs; the Contains check only skips a
            // needless Replace.
            foreach (string c in _illegalChars)
            {
                if (name.Contains(c))
                {
                    name = name.Replace(c, "_");
                }
            }
            return name;
        }

        /// <summary>
        /// Handle parsing result message
        /// </summary>
        private void HandleParsingResult()
        {
            uint error = _detector.Error;

            // Any detector error reports Failed and leaves Links and Duration untouched.
            if (error != 0)
            {
                OnOpen(ParsingResult.Failed);
                return;
            }

            if (_videoInfo is SingleVideoInfo)
            {
                SingleVideoInfo info = (SingleVideoInfo)_videoInfo;
                // Every detected link is wrapped with the same Duration as the whole video.
                Duration = TimeSpan.FromSeconds((int)info.m_duration);
                Links.AddRange(info.VideoLink.Select((link, _) => new Link(link, Duration)));
            }
            else if (_videoInfo is FullEpisodeInfo)
            {
                FullEpisodeInfo info = (FullEpisodeInfo)_videoInfo;
                // Duration sums all episode parts, but links come only from the first part: parts
                // of 600 and 900 seconds give 25 minutes. First throws when the part list is
                // empty.
                Duration = TimeSpan.FromSeconds(info.m_videoInfo.Sum(e => e.m_duration));
                Links.AddRange(info.m_videoInfo.First().VideoLink.Select((link, _) => new Link(link, Duration)));
            }
            // NoLinks when nothing was added, which includes parsed info of any other type.
            OnOpen(Links.Count == 0 ? ParsingResult.NoLinks : ParsingResult.Success);
        }

        /// <summary>
        /// Loads image
        /// </summary>
        /// <param name="url">Image source url</param>
        /// <returns>Bitmap image</returns>
        private static Bitmap LoadImage(string url)
        {
            // Null here makes FitImage fall back to the no-image picture.
            if(string.IsNullOrEmpty(url)) return null;
            HttpWebResponse response = null;
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);

                // The proxy from user settings is applied when enabled; otherwise the request
                // keeps its default proxy.
                if (UserSettings.Instance.ProxyEnabled)
                {
                    request.Proxy = new WebProxy(UserSettings.Instance.Proxy.Address,
                                                 UserSettings.Instance.Proxy.Port);
                }

                response = (HttpWebResponse) request.GetResponse();
                // The Bitmap reads a copy of the image, as it keeps its stream for its lifetime and
                // the finally block closes the response.
                var image = new System.IO.MemoryStream();
                response.GetResponseStream().CopyTo(image);
                return new Bitmap(image);
            }
            catch (Exception ex)
            {
                // Any failure, from a bad URL to unreadable image data, is traced and yields null
                // so the placeholder is shown.
                Trace.TraceError(ex.Message);
                return null;
            }
            finally
            {
                if (response != null) response.Close();
            }
        }

        /// <summary>
        /// Reopen url with new account information
        /// </summary>
        /// <param name="isNotSavedAccount">If current account is not saved in account list</param>
        public void Reopen(string url, Account account, SiteID site, bool isNotSavedAccount)
        {
            lock (new object())
            {
                // A Reopen while another is still pending is ignored until OpenCompleted clears
                // the flag.
                if (_isInReopen) return;
                Trace.WriteLine("Reopen url with new account information");
                _isInReopen = true;
            }
            // Both flags are set before the open so OpenCompleted reports login outcomes and
            // chooses between rotation and the NewAccount results.
            _isPrivateVideo = true;
            _isNotSavedAccount = isNotSavedAccount;
            // The global login info for the site is updated before the new open starts.
            ChangeLoginAccount(site, account);
            _parser = new HtmlParser(url);
            // A running open is cancelled and polled every 100 ms until it stops, then both
            // workers are replaced before Open starts the new run.
            if (_openWorker != null && _openWorker.IsBusy)
            {
                _openWorker.CancelAsync();
                while (_openWorker.IsBusy)
                {
                    Thread.Sleep(100);
                }
                InitializeOpenDetectWorkers();
            }
            Open(url);
        }

        /// <summary>
        /// Set login info for parse current site
        /// </summary>
        private static void ChangeLoginAccount(SiteID site, Account account)
        {
            // All three current entries are read so only the one for the given site changes; any
            // other site re-applies them unchanged.
            GlobalSettings.LoginInfo youtubeInfo = AssignGlobalSettings.Info.m_YouTubeInfo;
            GlobalSettings.LoginInfo facebookInfo = AssignGlobalSettings.Info.m_FacebookInfo;
            GlobalSettings.LoginInfo nicovideoInfo = AssignGlobalSettings.Info.m_NicoVideoInfo;
            switch (site)
            {
                case SiteID.Youtube:
                    youtubeInfo = account.ToLoginInfo();
                    break;
                case SiteID.Facebook:
                    facebookInfo = account.ToLoginInfo();
                    break;
                case SiteID.NicoVideo:
                    nicovideoInfo = account.ToLoginInfo();
                    break;
            }
            AssignGlobalSettings.SetGlobalSettings(youtubeInfo, facebookInfo, nicovideoInfo);
        }
    }
}
