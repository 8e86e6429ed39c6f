/*
 * Holds one site login: the name, the password and the site it belongs to.
 */
using FMDownloaderSDK;

namespace VideoDownloader.Model.Parsing
{
    public class Account
    {
        public string Login { get; private set; }

        public string Password { get; private set; }

        /// <summary>
        /// The site the login belongs to.
        /// </summary>
        public SiteID Site { get; private set; }

        /// <summary>
        /// Site keeps SiteID's default value here and in the two-argument constructor; only the
        /// three-argument form sets it.
        /// </summary>
        public Account()
        {
            Login = string.Empty;
            Password = string.Empty;
        }

        public Account(string login, string password)
        {
            Login = login;
            Password = password;
        }

        public Account(string login, string password, SiteID site)
            : this(login, password)
        {
            Site = site;
        }
    }
}
