using Common.ViewModels;
using VideoDownloader.Settings;

namespace VideoDownloader.ViewModels
{
    /// <summary>
    /// The automatic-download setting, as an unfinished download keeps it.
    /// </summary>
    public class AutomationViewModel : ViewModelBase
    {
        private readonly IUserSettings _userSettings;

        public AutomationViewModel(IUserSettings userSettings)
        {
            _userSettings = userSettings;
        }

        public bool IsAutomationEnabled
        {
            get { return _userSettings.IsAutomationEnabled; }
        }
    }
}
