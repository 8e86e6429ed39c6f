/*
 * Maps the stage at which a task stopped to the action to resume with: both download stages give
 * Download, both convert stages give Convert, Extracting gives Extract, and any other stage falls
 * back to Download.
 */
using VideoDownloader.Model.Enums;

namespace VideoDownloader.Persistent
{
    public static class BreakingStageExtensions
    {
        public static TaskAction ToTaskAction(this BreakingStage stage)
        {
            switch (stage)
            {
                case BreakingStage.Downloading:
                case BreakingStage.DownloadingError:
                    return TaskAction.Download;
                case BreakingStage.Converting:
                case BreakingStage.ConvertingError:
                    return TaskAction.Convert;
                case BreakingStage.Extracting:
                    return TaskAction.Extract;
                default:
                    return TaskAction.Download;
            }
        }
    }
}
