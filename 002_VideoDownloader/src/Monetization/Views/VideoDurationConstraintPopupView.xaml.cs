/*
 * A WPF window built by InitializeComponent from its XAML, nothing added.
 */
using System.Windows;

namespace Monetization.Views
{
    public partial class VideoDurationConstraintPopupView : Window
    {
        public VideoDurationConstraintPopupView()
        {
            InitializeComponent();
        }
    }
}
