/*
 * Enumerates the reasons a task can fail, each carrying a LocalizableDescription resource key for
 * its user-facing message.
 */
using DownloaderCommon;

namespace VideoDownloader.Enums
{
    public enum TaskErrorDescription
    {
        [LocalizableDescription("TaskErrorExtractProblem")]
        CannotExtractAudio,
        [LocalizableDescription("TaskErrorConverterProblem")]
        ConversionFailed,
        [LocalizableDescription("TaskErrorVideoNotFound")]
        VideoNotFound,
        [LocalizableDescription("TaskErrorDetectProblem")]
        DetectProblem,
        /// <summary>
        /// PrivateVideo has its own key, separate from DetectProblem, so a private video gets its
        /// own message.
        /// </summary>
        [LocalizableDescription("TaskErrorDetectProblemPrivateVideo")]
        PrivateVideo,
        [LocalizableDescription("TaskErrorConnectionProblem")]
        ConnectionProblem,
        [LocalizableDescription("TaskErrorSaveFileProblem")]
        SaveFileProblem,
    }
}
