/*
 * Backs a list item that holds a sub-task list box and a retry button. When a DeselectTasks
 * message arrives through the mediator with a non-null payload, it clears the list box selection.
 * A left double-click over the designated grid runs the retry button's command.
 */
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Input;
using Common.Mediator;
using RalsaBex;

namespace VideoDownloader.CustomControls.MultiTaskItemTemplates
{
    public partial class MultiTrackListBoxItemError
    {
        public MultiTrackListBoxItemError()
        {
            InitializeComponent();
            // This registration comes after InitializeComponent, so subtaskListbox already exists
            // when a message arrives.
            Mediator<ViewModelMessage>.Instance.Register(this.ClearSelection, ViewModelMessage.DeselectTasks);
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
            // A missing command, or one that cannot execute, makes the double-click do nothing.
            if (this.RetryBtn.Command != null && this.RetryBtn.Command.CanExecute(null))
            {
                this.RetryBtn.Command.Execute(null);
            }
        }
    }
}
