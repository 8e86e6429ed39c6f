/*
 * Three parsing progress stages, in order: Open, FFMPEG_Detect, then Detect.
 */
namespace VideoDownloader.Enums
{
    public enum ParsingProgressType
    {
        Open,
        FFMPEG_Detect,
        Detect
    }
}
