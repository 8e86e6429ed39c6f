using System;
using VideoDownloader.Tools;

namespace Common.Tools
{
    /// <summary>
    /// Reversible encoding of registry values for the current Windows user: DPAPI, then Base64.
    /// </summary>
    public static class DataProtection
    {
        public static string EncodeString(string value)
        {
            return Convert.ToBase64String(value.ProtectByDPAPI());
        }

        /// <summary>
        /// Empty or unreadable text decodes to String.Empty; text that is not Base64 throws only
        /// when throwOnError is set.
        /// </summary>
        public static string DecodeString(string value, bool throwOnError)
        {
            try
            {
                return Convert.FromBase64String(value).UnprotectByDPAPI();
            }
            catch (FormatException) when (!throwOnError)
            {
                return string.Empty;
            }
        }
    }
}
