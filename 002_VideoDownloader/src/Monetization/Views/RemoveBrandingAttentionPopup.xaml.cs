/*
 * A WPF window; construction only loads the content its XAML declares.
 */
using System.Windows;

namespace Monetization.Views
{
    public partial class RemoveBrandingAttentionPopup : Window
    {
        public RemoveBrandingAttentionPopup()
        {
            InitializeComponent();
        }
    }
}
