/*
 * Turns the SDK's quality and codec identifiers into the app's AudioFormat, then turns that format
 * into a display name or a file extension. A typical path goes from codec to format to extension:
 * CodecID.SWB1 gives AMR, whose extension is ".amr".
 */
namespace VideoDownloader.Enums
{
    using FMDownloaderSDK;

    public static class AudioFormatExtensions
    {
        public static AudioFormat ToAudioFormat(this QualityID qualityID)
        {
            switch (qualityID)
            {
                case QualityID.AUDIO_40:
                    return AudioFormat.AMR;

                case QualityID.AUDIO_HQ_56:
                case QualityID.AUDIO_LQ_16:
                    return AudioFormat.MP3;

                case QualityID.AUDIO_AAC_24:
                case QualityID.AUDIO_AAC_32:
                case QualityID.AUDIO_AAC_48:
                case QualityID.AUDIO_AAC_64:
                case QualityID.AUDIO_AAC_96:
                case QualityID.AUDIO_AAC_128:
                case QualityID.AUDIO_AAC_160:
                case QualityID.AUDIO_AAC_192:
                    return AudioFormat.AAC;

                // Quality IDs not listed above also fall back to AAC, so their result can't be
                // told apart from the listed AAC qualities.
                default:
                    return AudioFormat.AAC;
            }
        }

        public static AudioFormat ToAudioFormat(this CodecID codecID)
        {
            switch (codecID)
            {
                case CodecID.MPEGAUDIO:
                    return AudioFormat.MP3;

                case CodecID.AAC:
                    return AudioFormat.AAC;

                case CodecID.SMA1:
                case CodecID.SWB1:
                    return AudioFormat.AMR;

                // Unlisted codecs map to AAC instead of failing.
                default:
                    return AudioFormat.AAC;
            }
        }

        public static string IntoString(this AudioFormat audioFormat)
        {
            switch (audioFormat)
            {
                case AudioFormat.AAC:
                    return @"AAC";

                case AudioFormat.AMR:
                    return @"AMR";

                case AudioFormat.MP3:
                    return @"MP3";

                // A format with no name here gives an empty string instead of throwing.
                default:
                    return string.Empty;
            }
        }

        public static string GetExtension(this AudioFormat audioFormat)
        {
            switch (audioFormat)
            {
                case AudioFormat.AAC:
                    return @".aac";

                case AudioFormat.AMR:
                    return @".amr";

                case AudioFormat.MP3:
                    return @".mp3";

                // Unlisted formats get an empty extension, so a file name built from it has no
                // suffix.
                default:
                    return string.Empty;
            }
        }
    }
}
