namespace RalsaBex
{
    /// <summary>
    /// App-wide message kinds exchanged between view models.
    /// </summary>
    public enum ViewModelMessage
    {
        LoginPasswordChanged,
        LoginCompleted,
        LoginCancelled,

        CapsLockStatus,
        MediaFileStatusChanged,

        QualitySelectViewGridColumnSizeChanged,

        MainWindowActivateRequested,

        BrowserPluginMessageReceived,

        ApplicationClosing,

        /// <summary>
        /// These announce that a view model of the named kind now exists.
        /// </summary>
        AutomationViewModelCreated,
        CollapsePanelViewModelCreated,
        MultiImageThumbnailViewModelCreated,
        AdvertisingViewModelCreated,

        MainViewShowed,

        AddAccountConfirmed,
        EditAccountConfirmed,
        AddAccountCancelled,
        EditAccountCancelled,
        AccountChanged,
        CloseAccountDropOuts,
        CloseCaptureErrorMessageDropOuts,
        ClosePersistentDownloadsDropOuts,

        OutputFoldersUpdated,

        ItemSelectionUpdated,

        PremiumPackActivated,

        /// <summary>
        /// Sent before the premium pack licence is refreshed.
        /// </summary>
        RefreshPremiumPackLicence,

        /// <summary>
        /// An item of a playlist row was selected; the item goes with it.
        /// </summary>
        SelectedChildChanged,

        /// <summary>
        /// A site login: the account to log in with (LoginIntoAccountOnLogin), its LoginResult
        /// (KeyboardLoginResult), its cancellation, and the caps-lock state while the password is
        /// typed.
        /// </summary>
        LoginIntoAccountOnLogin,
        KeyboardLoginResult,
        CancelLoggingInOnLogin,
        ShowCapsLockOnWarningInLogin,

        CloseDropOutRequested,
        OpenTargetFolder,
        DeselectTasks,

        /// <summary>
        /// An address to download; the address goes with it.
        /// </summary>
        DownloadUrl,
    }
}
