/*
 * Code-behind for the separate animal picture window; its only logic lets the user drag the window
 * with the mouse.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace VideoDownloader.Views.Packs.Install.Components
{
    /// <summary>
    /// Логика взаимодействия для AnimalComponentWindow.xaml
    /// </summary>
    public partial class AnimalComponentWindow
    {
        public AnimalComponentWindow()
        {
            InitializeComponent();
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove requires the left button to be pressed, hence the check. The move raises
            // LocationChanged, which the animal controller uses to make the payment window follow.
            if (e.ChangedButton == MouseButton.Left)
                DragMove();
        }
    }
}
