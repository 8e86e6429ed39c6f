/*
 * Three audio formats, AAC, MP3 and AMR, plus an Unknown value.
 */
namespace VideoDownloader.Enums
{
    public enum AudioFormat
    {
        AAC,
        MP3,
        AMR,
        Unknown,
    }
}
