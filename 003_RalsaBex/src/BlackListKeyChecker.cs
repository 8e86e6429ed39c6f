/*
 * Asks a remote web service whether a license key is banned, appending the key to a query string
 * and reading the reply as a boolean.
 */
using System;
using System.IO;
using System.Net;

namespace RalsaBex
{
    public class BlackListKeyChecker : IBlackListKeyChecker
    {
        public bool KeyIsNotInBlackList(string key)
        {
            try
            {
                return RequestAvailabilityOfKey(key);
            }
            catch (Exception)
            {
                // Any failure, including a timeout or a reply that bool.Parse rejects, counts as
                // not blacklisted.
                return true;
            }
        }

        private static bool RequestAvailabilityOfKey(string key)
        {
            WebRequest request = WebRequest.Create("http://stats.example/bans/packsUtilsFVD.php?key=" + key);
            request.Timeout = 10000;

            using (WebResponse response = request.GetResponse())
            {
                using (Stream stream = response.GetResponseStream())
                {
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        // The body must be exactly true or false, ignoring case and surrounding
                        // whitespace.
                        return bool.Parse(reader.ReadToEnd());
                    }
                }
            }
        }
    }
}
