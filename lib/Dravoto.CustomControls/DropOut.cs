using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Dravoto.CustomControls
{
    public delegate void IsClosingEventHandler(object sender);

    /// <summary>
    /// A panel that drops out over its window at a point while IsShown; Escape asks it to close,
    /// which its IsClosing handler decides unless CanClose says it may close at once.
    /// </summary>
    public class DropOut : ContentControl
    {
        public static readonly DependencyProperty IsShownProperty = DependencyProperty.Register(
            "IsShown", typeof(bool), typeof(DropOut), new PropertyMetadata(false, (d, e) => ((DropOut)d).Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed));

        public DropOut()
        {
            Visibility = Visibility.Collapsed;
            HorizontalAlignment = HorizontalAlignment.Left;
            VerticalAlignment = VerticalAlignment.Top;
            KeyDown += (sender, e) =>
            {
                if (e.Key != Key.Escape) return;
                if (CanClose) IsShown = false;
                else IsClosing?.Invoke(this);
            };
        }

        public event IsClosingEventHandler IsClosing;

        public bool IsShown
        {
            get { return (bool)GetValue(IsShownProperty); }
            set { SetValue(IsShownProperty, value); }
        }

        public bool CanClose { get; set; }

        /// <summary>
        /// Where in its window the panel's top left corner drops to.
        /// </summary>
        public Point PlacementPoint
        {
            get { return new Point(Margin.Left, Margin.Top); }
            set { Margin = new Thickness(value.X, value.Y, 0, 0); }
        }
    }
}
