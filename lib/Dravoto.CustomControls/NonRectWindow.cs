using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Dravoto.CustomControls
{
    /// <summary>
    /// A window without the system frame, whose shape is what its content draws; it closes with
    /// a fade.
    /// </summary>
    public class NonRectWindow : Window
    {
        private static readonly Duration FadeDuration = new Duration(TimeSpan.FromMilliseconds(200));

        public NonRectWindow()
        {
            WindowStyle = WindowStyle.None;
            AllowsTransparency = true;
            Background = Brushes.Transparent;
        }

        /// <summary>
        /// Fades the window out, then closes it.
        /// </summary>
        public void AnimatedClose()
        {
            var fade = new DoubleAnimation(0, FadeDuration);
            fade.Completed += (sender, e) => Close();
            BeginAnimation(OpacityProperty, fade);
        }
    }
}
