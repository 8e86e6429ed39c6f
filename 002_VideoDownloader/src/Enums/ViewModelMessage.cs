/*
 * Message kinds for view models: login password, completion and cancel, caps lock, media file
 * status, grid column size, options password, window activation, start screen, browser plugin,
 * quality view loaded, application closing.
 */
namespace VideoDownloader.Enums
{
    public enum ViewModelMessage
    {
        LoginPasswordChanged,
        LoginCompleted,
        LoginCancelled,

        CapsLockStatus,

        MediaFileStatusChanged,
        QualitySelectViewGridColumnSizeChanged,
        OptionsAccountPasswordChanged,
        MainWindowActivateRequested,

        ShowStartScreenPropertyChanged,
        BrowserPluginMessageReceived,
        QualitySelectViewLoaded,

        ApplicationClosing
    }
}
