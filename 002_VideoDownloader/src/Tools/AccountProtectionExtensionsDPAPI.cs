/*
 * Provides string extension methods that encrypt text with Windows DPAPI in the current-user scope
 * and decrypt it back, using UTF-8 for the string-to-byte conversion. Both directions pass an
 * equal 16-byte entropy array, which is required because `Unprotect` succeeds only with the
 * entropy used by `Protect`.
 */
namespace VideoDownloader.Tools
{
    using System;
    using System.Diagnostics;
    using System.Security.Cryptography;
    using System.Text;

    public static class AccountProtectionExtensionsDPAPI
    {
        /// <summary>
        /// Throws for a `null` or empty string, and returns `null` if protection fails. The output
        /// can be decrypted only by the same Windows user.
        /// </summary>
        public static byte[] ProtectByDPAPI(this string stringToEncrypt)
        {
            if (String.IsNullOrEmpty(stringToEncrypt))
            {
                throw new ArgumentException("Input string is null or empty");
            }
            var data = Encoding.UTF8.GetBytes(stringToEncrypt);
            if (data.Length <= 0)
            {
                return null;
            }
            try
            {
                return ProtectedData.Protect(data, new byte[16], DataProtectionScope.CurrentUser);
            }
            catch (CryptographicException)
            {
                Trace.WriteLine("User data to encryption must be multiple of 16");
                return null;
            }
            catch
            {
                Trace.WriteLine("Cannot protect string");
                return null;
            }
        }

        /// <summary>
        /// Never throws and never returns `null`: missing data, empty data and failed decryption,
        /// for example under another user, all yield an empty string.
        /// </summary>
        public static string UnprotectByDPAPI(this byte[] encryptedData)
        {
            if (encryptedData == null)
            {
                return String.Empty;
            }
            if (encryptedData.Length <= 0)
            {
                return String.Empty;
            }
            byte[] data;
            try
            {
                data = ProtectedData.Unprotect(encryptedData, new byte[16], DataProtectionScope.CurrentUser);
            }
            catch (Exception)
            {
                Trace.WriteLine("Cannot unprotect data");
                return String.Empty;
            }
            return Encoding.UTF8.GetString(data);
        }
    }
}
