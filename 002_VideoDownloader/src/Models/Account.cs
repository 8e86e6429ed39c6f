using GlobalSettings;

namespace VideoDownloader.Models
{
    /// <summary>
    /// A site login pair; the parameterless form gives empty strings rather than nulls.
    /// </summary>
    public class Account
    {
        public string Login { get; private set; }

        public string Password { get; private set; }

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

        /// <summary>
        /// Converts to the login structure the download library expects.
        /// </summary>
        public LoginInfo ToLoginInfo()
        {
            return new LoginInfo()
            {
                m_login = Login,
                m_password = Password
            };
        }
    }
}
