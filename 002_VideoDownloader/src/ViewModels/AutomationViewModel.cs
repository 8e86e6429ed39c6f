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

        /// <summary>
        /// The main window's switch; the choice is kept in the registry at once.
        /// </summary>
        public bool IsAutomationEnabled
        {
            get { return _userSettings.IsAutomationEnabled; }
            set
            {
                if (value == _userSettings.IsAutomationEnabled) return;
                _userSettings.IsAutomationEnabled = value;
                _userSettings.SaveToRegistry();
                OnPropertyChanged("IsAutomationEnabled");
            }
        }
    }
}
