/*
 * A window whose constructor only loads its markup layout.
 */
using System.Windows;

namespace VideoDownloader.Views.Gift
{
    public partial class UnlimitedDownloadsGiftPopupView : Window
    {
        public UnlimitedDownloadsGiftPopupView()
        {
            InitializeComponent();
        }
    }
}
