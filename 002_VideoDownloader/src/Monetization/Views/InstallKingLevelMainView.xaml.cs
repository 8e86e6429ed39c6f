/*
 * A WPF window; its constructor just loads its XAML layout.
 */
using System.Windows;

namespace Monetization.Views
{
    public partial class InstallKingLevelMainView : Window
    {
        public InstallKingLevelMainView()
        {
            InitializeComponent();
        }
    }
}
