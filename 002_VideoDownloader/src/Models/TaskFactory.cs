namespace VideoDownloader.Models
{
    using FMDownloaderSDK;
    using VideoDownloader.Enums;

    public class TaskFactory
    {
        /// <summary>
        /// Returns null when the info is neither a single video nor a full episode, so callers must
        /// check the result.
        /// </summary>
        public static ITask CreateTask(TaskParameters parameters)
        {
            AbstractInfo videoInfo = parameters.VideoInfo;
            if (videoInfo is SingleVideoInfo)
            {
                return new SingleVideoTask(parameters);
            }
            else if (videoInfo is FullEpisodeInfo)
            {
                return new FullEpisodesTask(parameters);
            }

            return null;
        }
    }
}
