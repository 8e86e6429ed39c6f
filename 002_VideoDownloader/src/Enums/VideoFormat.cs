/*
 * Video containers MP4, FLV and GP3, plus an Unknown value.
 */
namespace VideoDownloader.Enums
{
    public enum VideoFormat
    {
        MP4,
        FLV,
        GP3,
        Unknown
    }
}
