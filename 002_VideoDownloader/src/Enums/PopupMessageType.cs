/*
 * Lists the kinds of popup notification, each tagged through LocalizableDescription with the
 * resource key of its localized header text.
 */
using DownloaderCommon;

namespace VideoDownloader.Enums
{
    public enum PopupMessageType
    {
        [LocalizableDescription("PopupHeaderDownloadCompleted")]
        TaskCompleted,
        [LocalizableDescription("PopupHeaderDownloadError")]
        DownloadError,
        [LocalizableDescription("PopupHeaderConversionError")]
        ConversionError,
        [LocalizableDescription("PopupHeaderAllDownloadsCompleted")]
        AllCompleted,
    }
}
