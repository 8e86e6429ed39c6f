/*
 * A WPF window whose constructor only loads its XAML-defined content.
 */
using System.Windows;

namespace Monetization.Views
{
    public partial class AlreadyHaveKeyView : Window
    {
        public AlreadyHaveKeyView()
        {
            InitializeComponent();
        }
    }
}
