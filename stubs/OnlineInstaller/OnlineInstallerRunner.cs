// Stand-in for the maker's online installer, a program of its own that downloads and installs the
// latest version: Run writes to the program's log that the installer would start, in its
// language, and starts nothing.
using NLog;

namespace Common.DravotoUpdateWindow
{
    public class OnlineInstallerRunner
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly string _language;

        public OnlineInstallerRunner(string language)
        {
            _language = language;
        }

        public void Run()
        {
            Logger.Info("The online installer (" + _language + ") would start here.");
        }
    }
}
