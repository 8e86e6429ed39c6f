using Dravoto.CustomControls;

namespace VideoDownloader.Views
{
    /// <summary>
    /// A toast in the corner of the screen.
    /// </summary>
    public partial class PopupMessageView : NonRectWindow
    {
        public PopupMessageView()
        {
            InitializeComponent();
        }
    }
}
