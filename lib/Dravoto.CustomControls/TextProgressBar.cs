using System.Windows;
using System.Windows.Controls;

namespace Dravoto.CustomControls
{
    /// <summary>
    /// The colours a progress bar takes.
    /// </summary>
    public enum ColorScheme
    {
        DarkGreen,
        GradientBlue,
        DarkOrange,
        GradientBlack
    }

    /// <summary>
    /// A progress bar with a text (the percentage, the speed) and a colour scheme.
    /// </summary>
    public class TextProgressBar : ProgressBar
    {
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(TextProgressBar), new PropertyMetadata(null, (d, e) => ((TextProgressBar)d).ToolTip = e.NewValue));

        public static readonly DependencyProperty ColorSchemeProperty =
            DependencyProperty.Register("ColorScheme", typeof(ColorScheme), typeof(TextProgressBar), new PropertyMetadata(ColorScheme.GradientBlue));

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public ColorScheme ColorScheme
        {
            get { return (ColorScheme)GetValue(ColorSchemeProperty); }
            set { SetValue(ColorSchemeProperty, value); }
        }
    }
}
