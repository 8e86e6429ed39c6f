/*
 * Backs a login dialog for one video site. The site is fixed at construction and picks the
 * dialog's title, image and statistics label. DownloadExecute checks the typed credentials, starts
 * a statistics task and sends an Account to other view models over the mediator. The answer comes
 * back as a KeyboardLoginResult message that LoginCompleted handles: it shows error flags, or on
 * success stores the account in user settings and closes the window. _isCancelled and
 * _isLoginSuccessful decide whether a late result or a cancel request still has any effect.
 */
using System;
using System.Drawing;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Common;
using Common.Commands;
using Common.Mediator;
using Common.Properties;
using Common.Tools;
using Common.ViewModels;
using Dravoto.CustomControls;
using NLog;
using VideoDownloader.Model.Enums;
using VideoDownloader.Model.Parsing;
using VideoDownloader.Properties;
using VideoDownloader.Settings;
using ViewModelMessage = RalsaBex.ViewModelMessage;

namespace VideoDownloader.ViewModels
{
  /// <summary>
  /// Exposes bindable properties and commands for the login window. Results arrive only through
  /// mediator messages, never as return values.
  /// </summary>
  public class LoginViewModel : ViewModelBase
  {
    private readonly string _facebookAccountTitle = DravotoCommon.WndTitleLoginFacebook;
    private readonly string _youtubeAccountTitle = DravotoCommon.WndTitleLoginYoutube;
    private readonly string _nicovideoAccountTitle = DravotoCommon.WndTitleLoginNicovideo;
    private readonly string _vkontakteAccountTitle = DravotoCommon.WndTitleLoginVkontakte;
    private readonly string _yandexAccountTitle = DravotoCommon.WndTitleLoginYandex;
    private readonly string _mailruAccountTitle = DravotoCommon.WndTitleLoginMailRu;
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    private readonly IUserSettings _userSettings;
    /// <summary>
    /// Set once in the constructor. Every site-dependent switch below reads it, and it is copied
    /// into each Account that gets sent or saved.
    /// </summary>
    private FMDownloaderSDK.SiteID _site;
    private string _login;
    private string _passwordString;
    private bool _capsLockVisibility;
    private bool _errorLoginVisibility;
    private bool _showPassword;
    private bool _appServerErrorVisibility;
    /// <summary>
    /// True from the moment credentials are sent until a result arrives or the user cancels.
    /// </summary>
    private bool _isLoggingIn;
    private bool _isLoginSuccessful;
    /// <summary>
    /// Set by a cancel and cleared by each new attempt, so a result for a cancelled attempt is
    /// dropped.
    /// </summary>
    private bool _isCancelled;
    private bool _accountNotForThisVideo;
    private DelegateCommand _downloadCommand;
    private DelegateCommand _cancelCommand;
    private DelegateCommand<object> _updatePasswordCommand;
    private DelegateCommand _exitCommand;
    /// <summary>
    /// Statistics task id from StatisticLog.LogTaskStart, kept so LoginCompleted can end the same
    /// task.
    /// </summary>
    private Guid _loginGuid;
    private static readonly string CapsIsOnString = DravotoCommon.CapsLockIsTurnOn;
    /// <summary>
    /// Starts true, so a successful login is saved to settings unless the user unchecks it.
    /// </summary>
    private bool _rememberLoginPassword = true;


    public string CapsIsOn { get; } = CapsIsOnString;

    public LoginViewModel(IUserSettings userSettings, FMDownloaderSDK.SiteID siteID)
    {
      _userSettings = userSettings;
      _site = siteID;
      _isCancelled = false;
      _isLoginSuccessful = false;

      // Both handlers stay registered for the life of the mediator instance. The caps-lock handler
      // casts its payload directly to bool, so that message must carry a boolean.
      Mediator<ViewModelMessage>.Instance.Register(LoginCompleted, ViewModelMessage.KeyboardLoginResult);
      Mediator<ViewModelMessage>.Instance.Register(status => CapsLockVisibility = (bool)status,
        ViewModelMessage.ShowCapsLockOnWarningInLogin);
    }


    public string Login
    {
      get { return _login; }
      set
      {
        if (_login == value)
        {
          return;
        }

        _login = value;
        OnPropertyChanged(nameof(Login));
      }
    }

    public string PasswordString
    {
      get { return _passwordString; }
      set
      {
        if (_passwordString == value)
        {
          return;
        }

        _passwordString = value;
        OnPropertyChanged(nameof(PasswordString));
      }
    }

    public string WindowTitle
    {
      get
      {
        // Sites not listed give an empty title.
        switch (_site)
        {
          case FMDownloaderSDK.SiteID.Youtube:
            {
              return _youtubeAccountTitle;
            }
          case FMDownloaderSDK.SiteID.Facebook:
            {
              return _facebookAccountTitle;
            }
          case FMDownloaderSDK.SiteID.Niconico:
            {
              return _nicovideoAccountTitle;
            }
          case FMDownloaderSDK.SiteID.Vkontakte:
            {
              return _vkontakteAccountTitle;
            }
          case FMDownloaderSDK.SiteID.Yandex:
            {
              return _yandexAccountTitle;
            }
          case FMDownloaderSDK.SiteID.Mail_ru:
            {
              return _mailruAccountTitle;
            }
          default:
            return string.Empty;
        }
      }
    }

    public Bitmap SiteImage
    {
      get
      {
        switch (_site)
        {
          case FMDownloaderSDK.SiteID.Youtube:
            {
              return VideoDownloader.Properties.Resources.youtubeBig;
            }
          case FMDownloaderSDK.SiteID.Facebook:
            {
              return VideoDownloader.Properties.Resources.facebookBig;
            }
          case FMDownloaderSDK.SiteID.Niconico:
            {
              return VideoDownloader.Properties.Resources.NicovideoBig;
            }
          case FMDownloaderSDK.SiteID.Vkontakte:
            {
              return Common.Properties.Resources.vkontakteBig;
            }
          case FMDownloaderSDK.SiteID.Mail_ru:
            {
              return Common.Properties.Resources.mailBig;
            }
          case FMDownloaderSDK.SiteID.Yandex:
            {
              return Common.Properties.Resources.yandexBig;
            }
          default:
            {
              // Unlisted sites get a blank 32x32 bitmap, and each read of the property creates a
              // new one.
              return new Bitmap(32, 32);
            }
        }
      }
    }

    public bool ShowPassword
    {
      get { return _showPassword; }
      set
      {
        if (_showPassword == value)
        {
          return;
        }
        _showPassword = value;
        OnPropertyChanged(nameof(ShowPassword));
      }
    }

    public bool CapsLockVisibility
    {
      get { return _capsLockVisibility; }
      // Unlike most setters here, this one has no equality check, so every assignment raises
      // PropertyChanged.
      set
      {
        _capsLockVisibility = value;
        OnPropertyChanged(nameof(CapsLockVisibility));
      }
    }

    public bool ErrorLoginVisibility
    {
      get { return _errorLoginVisibility; }
      set
      {
        if (_errorLoginVisibility == value)
        {
          return;
        }

        _errorLoginVisibility = value;
        OnPropertyChanged(nameof(ErrorLoginVisibility));
      }
    }

    public bool AccountNotForThisVideo
    {
      get { return _accountNotForThisVideo; }
      // Also raises PropertyChanged on every assignment, even when the value is unchanged.
      set
      {
        _accountNotForThisVideo = value;
        OnPropertyChanged(nameof(AccountNotForThisVideo));
      }
    }

    public bool IsLoggingIn
    {
      get { return _isLoggingIn; }
      set
      {
        if (_isLoggingIn == value)
        {
          return;
        }

        _isLoggingIn = value;
        OnPropertyChanged(nameof(IsLoggingIn));
      }
    }

    public bool AppServerErrorVisibility
    {
      get { return _appServerErrorVisibility; }
      set
      {
        if (_appServerErrorVisibility == value)
        {
          return;
        }

        _appServerErrorVisibility = value;
        OnPropertyChanged(nameof(AppServerErrorVisibility));
      }
    }

    public bool RememberLoginPassword
    {
      get { return _rememberLoginPassword; }
      set
      {
        if (_rememberLoginPassword == value)
        {
          return;
        }

        _rememberLoginPassword = value;
        OnPropertyChanged(nameof(RememberLoginPassword));
      }
    }

    public ICommand RequestClose { get; set; }

    public ICommand DownloadCommand
    {
      get
      {
        // The command is created on first access and reused after that, so bindings always see the
        // same instance.
        return _downloadCommand ?? (_downloadCommand = new DelegateCommand(DownloadExecute));
      }
    }

    public ICommand CancelCommand
    {
      get { return _cancelCommand ?? (_cancelCommand = new DelegateCommand(CancelExecute)); }
    }

    public ICommand UpdatePasswordCommand
    {
      get
      {
        return _updatePasswordCommand ?? (_updatePasswordCommand = new DelegateCommand<object>(UpdatePasswordExecute));
      }
    }

    public ICommand ExitCommand
    {
      get { return _exitCommand ?? (_exitCommand = new DelegateCommand(ExitExecute)); }
    }


    private void CancelExecute()
    {
      // Once a login has succeeded, cancel does nothing. Otherwise it stops the busy state, marks
      // the attempt as ignored and tells other view models to abort.
      if (!_isLoginSuccessful)
      {
        IsLoggingIn = false;
        _isCancelled = true;
        Mediator<ViewModelMessage>.Instance.NotifyColleagues(ViewModelMessage.CancelLoggingInOnLogin, null);
      }
    }

    private void UpdatePasswordExecute(object pBox)
    {
      // A direct cast, so a non-PasswordBox argument throws here. A null argument passes the cast
      // and is skipped by the check below.
      var passwordBox = (PasswordBox)pBox;
      if (passwordBox != null)
      {
        PasswordString = passwordBox.Password;
      }
    }

    private void DownloadExecute()
    {
      // Whitespace-only input counts as empty. It shows the login error and sends nothing.
      if (string.IsNullOrWhiteSpace(Login) || string.IsNullOrWhiteSpace(PasswordString))
      {
        ErrorLoginVisibility = true;
        return;
      }

      Logger.Info("Login view: sending new login account to mainViewModel");
      LogLoginStart();

      ErrorLoginVisibility = false;
      // Clears any earlier cancel so this attempt's result will be handled.
      _isCancelled = false;
      IsLoggingIn = true;
      // The Account is built from the current field values. The result comes back later through
      // LoginCompleted.
      Mediator<ViewModelMessage>.Instance.NotifyColleagues(ViewModelMessage.LoginIntoAccountOnLogin,
        new Account(Login, PasswordString, _site));
    }

    private void LogLoginStart()
    {
      // Sites outside the switch start a task with an empty label.
      var site = String.Empty;
      switch (_site)
      {
        case FMDownloaderSDK.SiteID.Youtube:
          {
            site = "Youtube login";
            break;
          }
        case FMDownloaderSDK.SiteID.Facebook:
          {
            site = "Facebook login. New";
            break;
          }
        case FMDownloaderSDK.SiteID.Niconico:
          {
            site = "Nicovideo login";
            break;
          }
        case FMDownloaderSDK.SiteID.Vkontakte:
          {
            site = "Vkontakte login";
            break;
          }
        case FMDownloaderSDK.SiteID.Mail_ru:
          {
            site = "Mail_RU login";
            break;
          }
        case FMDownloaderSDK.SiteID.Yandex:
          {
            site = "Yandex login";
            break;
          }
      }
      // Each attempt overwrites the id, so only the latest attempt's task can be ended.
      _loginGuid = StatisticLog.LogTaskStart(site);
    }


    private void LoginCompleted(object  parameter)
    {
      // A direct cast, so the message payload must be a LoginResult.
      var result = (LoginResult)parameter;

      // Cleared before the cancel check, so the busy state ends even when the result is ignored.
      IsLoggingIn = false;
      if (_isCancelled)
      {
        return; 
      }
      switch (result)
      {
        case LoginResult.LoginOk:
          {
            // Only this case and AccountDoesntAffordVideo end the statistics task. A wrong
            // id/password pair leaves it open until the next attempt replaces the id.
            StatisticLog.LogTaskEnd(_loginGuid);
            // Rebuilds the Account from the current Login, PasswordString and site, not from the
            // object that was sent.
            LoginSuccessful(new Account(Login, PasswordString, _site));
            break;
          }

        case LoginResult.LoginIdPasswordPairError:
          {
            ErrorLoginVisibility = true;
            // Shows the generic credential error, without the "account can't access this video"
            // variant.
            AccountNotForThisVideo = false;
            break;
          }

        case LoginResult.AccountDoesntAffordVideo:
          {
            StatisticLog.LogTaskEnd(_loginGuid);
            ErrorLoginVisibility = true;
            AccountNotForThisVideo = true;
            break;
          }

        case LoginResult.AppServerError:
        // Both server failures only show the server-error flag and leave the login error flag as
        // it was. Results not listed here change nothing.
        case LoginResult.ServerNotFoundError:
          {
            AppServerErrorVisibility = true;
            break;
          }
      }
    }

    private void LoginSuccessful(Account account)
    {
      // Saving requires the remember option and a non-blank login and password, checked with the
      // same whitespace rule as DownloadExecute.
      if (RememberLoginPassword && IsAccountValid(account))
      {
        // Duplicates are decided by the list's Contains. The settings are saved to the registry
        // even when the account was already there.
        if (!_userSettings.Accounts.Contains(account))
        {
          _userSettings.Accounts.Add(account);
        }
        _userSettings.SaveToRegistry();
      }

      ErrorLoginVisibility = false;
      // After this, CancelExecute has no effect, so the closing animation can't be followed by a
      // cancel message.
      _isLoginSuccessful = true;
      // Closes the window through the same command the view can bind to.
      ExitCommand.Execute(null);
    }

    private static bool IsAccountValid(Account account)
    {
      return !string.IsNullOrWhiteSpace(account.Login) && !string.IsNullOrWhiteSpace(account.Password);
    }

    private void ExitExecute()
    {
      // Finds the window registered for this view model and casts it to NonRectWindow. A different
      // view type makes the cast throw.
      var dialog = (NonRectWindow)ViewRegistry.Instance.GetView(this);
      // Dispatcher.Invoke runs AnimatedClose on the window's UI thread and waits for it. This lets
      // the method be called from a mediator callback on any thread.
      dialog.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)dialog.AnimatedClose);
    }
  }
}
