/*
 * Conversion targets, each carrying a Description attribute with its readable text; Apple reads
 * "iPod / iPhone", the rest repeat the target name.
 */
using System.ComponentModel;

namespace VideoDownloader.Enums
{
    public enum ConversionOutput
    {
        [Description("AVI")]
        AVI,
        [Description("MKV")]
        MKV,
        [Description("MP3")]
        MP3,
        [Description("iPod / iPhone")]
        Apple,
        [Description("Android")]
        Android,
        [Description("PSP")]
        PSP,
    }
}
