/*
 * A WPF behavior that stops an element from scrolling on the mouse wheel itself and passes the
 * wheel input on as a plain MouseWheel event raised from the same element.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace VideoDownloader
{
    /// <summary>
    /// Prevents the processing of mouse scroll events by the control.
    /// </summary>
    public sealed class IgnoreMouseWheelBehavior : Behavior<UIElement>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.PreviewMouseWheel += AssociatedObjectPreviewMouseWheel;
        }

        protected override void OnDetaching()
        {
            this.AssociatedObject.PreviewMouseWheel -= AssociatedObjectPreviewMouseWheel;
            base.OnDetaching();
        }

        private void AssociatedObjectPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Marking the preview handled keeps the element from scrolling. The copy, raised as
            // the bubbling MouseWheel event, then travels up to the ancestors, so an outer
            // container can scroll instead.
            e.Handled = true;
            var e2 = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
            e2.RoutedEvent = UIElement.MouseWheelEvent;
            this.AssociatedObject.RaiseEvent(e2);
        }
    }
}
