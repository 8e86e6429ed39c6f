using System.Windows;
using Dravoto.CustomControls;

namespace VideoDownloader.Views.Packs
{
    /// <summary>
    /// Thanks the user once the super-sale pack is activated.
    /// </summary>
    public partial class SuperSaleSuccessActivationPopUpView : NonRectWindow
    {
        public SuperSaleSuccessActivationPopUpView()
        {
            InitializeComponent();
        }

        private void OkClick(object sender, RoutedEventArgs e)
        {
            AnimatedClose();
        }
    }
}
