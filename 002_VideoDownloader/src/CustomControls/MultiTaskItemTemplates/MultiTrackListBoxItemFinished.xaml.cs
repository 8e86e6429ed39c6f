/*
 * Backs a list item that clears its sub-task list box selection when a DeselectTasks mediator
 * message arrives with a non-null payload. A left double-click over its designated grid runs the
 * open-folder link's command, but only if that command exists and can execute.
 */
using System.Windows.Input;
using Common.Mediator;
using RalsaBex;

namespace VideoDownloader.CustomControls.MultiTaskItemTemplates
{
    public partial class MultiTrackListBoxItemFinished
    {
        public MultiTrackListBoxItemFinished()
        {
            InitializeComponent();
            Mediator<ViewModelMessage>.Instance.Register(this.ClearSelection, ViewModelMessage.DeselectTasks);
        }

        private void ClearSelection(object obj)
        {
            if (obj != null)
            {
                this.subtaskListbox.SelectedItems.Clear();
            }
        }

        /// <summary>
        /// Double-clicks outside gridForMouseDoubleClick, or with any button other than the left,
        /// are ignored.
        /// </summary>
        private void UserControlMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (this.gridForMouseDoubleClick.IsMouseOver)
            {
                if (e.ChangedButton == MouseButton.Left)
                {
                    if (this.openFolderLink.Command != null && this.openFolderLink.Command.CanExecute(null))
                    {
                        this.openFolderLink.Command.Execute(null);
                    }
                }
            }
        }
    }
}
