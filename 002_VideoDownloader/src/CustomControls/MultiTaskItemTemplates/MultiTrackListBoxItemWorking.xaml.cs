/*
 * Backs an in-progress list item. It exposes a GridEffect dependency property so an Effect can be
 * bound to it. It clears its sub-task list box selection when a DeselectTasks mediator message
 * arrives with a non-null payload. A left double-click over its designated grid goes to whichever
 * of the play or pause buttons is visible.
 */
using System.Windows.Input;
using System.Windows;
using System.Windows.Media.Effects;
using System.Windows.Controls;
using Common.Mediator;
using RalsaBex;

namespace VideoDownloader.CustomControls.MultiTaskItemTemplates
{
    public partial class MultiTrackListBoxItemWorking
    {
        /// <summary>
        /// Registered without metadata, so the default value is null and changes raise no callback.
        /// </summary>
        public static DependencyProperty GridEffectProperty = DependencyProperty.Register(
            "GridEffect", typeof(Effect), typeof(MultiTrackListBoxItemWorking), null);

        public MultiTrackListBoxItemWorking()
        {
            this.InitializeComponent();
            Mediator<ViewModelMessage>.Instance.Register(this.ClearSelection, ViewModelMessage.DeselectTasks);
        }

        /// <summary>
        /// CLR wrapper over GridEffectProperty; WPF bindings and styles call GetValue and SetValue
        /// directly rather than this accessor.
        /// </summary>
        public Effect GridEffect
        {
            get { return (Effect)GetValue(GridEffectProperty); }
            set { SetValue(GridEffectProperty, value); }
        }

        private void ClearSelection(object obj)
        {
            if (obj != null)
            {
                this.subtaskListbox.SelectedItems.Clear();
            }
        }

        // events 

        private void UserControlMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (this.gridForMouseDoubleClick.IsMouseOver)
            {
                if (e.ChangedButton == MouseButton.Left)
                {
                    this.ExecuteActiveButtonCommand();
                }
            }
        }

        private void ExecuteActiveButtonCommand()
        {
            // Play is checked first; the return stops one double-click from also pausing when both
            // buttons are visible.
            if (this.PlayButton.Visibility == Visibility.Visible && this.PlayButton.Command != null && this.PlayButton.Command.CanExecute(null))
            {
                this.PlayButton.Command.Execute(null);
                return;
            }
            if (this.PauseButton.Visibility == Visibility.Visible && this.PauseButton.Command != null && this.PauseButton.Command.CanExecute(null))
            {
                this.PauseButton.Command.Execute(null);
            }
        }        
    }
}
