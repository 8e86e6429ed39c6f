using Common.ViewModels;
using VideoDownloader.Settings;

namespace VideoDownloader.ViewModels
{
    /// <summary>
    /// Automatic downloading: a copied address is downloaded at once, in the quality and with the
    /// action the settings name.
    /// </summary>
    public class AutomationViewModel : ViewModelBase
    {
        private readonly IUserSettings _userSettings;

        public AutomationViewModel(IUserSettings userSettings)
        {
            _userSettings = userSettings;
        }

        public bool IsAutomationEnabled => _userSettings.IsAutomationEnabled;
    }
}
