using Common.ViewModels;

namespace VideoDownloader.ViewModels
{
    /// <summary>
    /// The main window's view model.
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
        public AutomationViewModel AutomationViewModel { get; }
    }
}
