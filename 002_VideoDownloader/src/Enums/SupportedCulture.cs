/*
 * Cultures as enum members, each Description holding the name with a hyphen, so en_US maps to
 * "en-US"; Unknown's Description is "Unknown".
 */
using System.ComponentModel;

namespace VideoDownloader.Enums
{
    public enum SupportedCulture
    {
        [Description("en-US")]
        en_US,
        [Description("de-DE")]
        de_DE,
        [Description("fr-FR")]
        fr_FR,
        [Description("es-ES")]
        es_ES,
        [Description("ja-JP")]
        ja_JP,
        [Description("Unknown")]
        Unknown
    }
}
