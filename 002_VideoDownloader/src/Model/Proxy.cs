namespace VideoDownloader.Model
{
    /// <summary>
    /// An HTTP proxy and the credentials it asks for when authorization is required.
    /// </summary>
    public class Proxy
    {
        /// <summary>
        /// The proxy on this machine at the standard HTTP port, for settings that hold none.
        /// </summary>
        public static readonly Proxy Localhost = new Proxy("localhost", 80, string.Empty, string.Empty, false);

        public Proxy(string address, int port, string login, string password, bool authorizationRequired)
        {
            Address = address;
            Port = port;
            Login = login;
            Password = password;
            AuthorizationRequired = authorizationRequired;
        }

        public string Address { get; }
        public int Port { get; }
        public string Login { get; }
        public string Password { get; }
        public bool AuthorizationRequired { get; }
    }
}
