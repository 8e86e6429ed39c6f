using System;
using System.Windows.Input;
using Common.ViewModels;
using VideoDownloader.Model.Subtasks;

namespace VideoDownloader.Model.Services
{
    /// <summary>
    /// One video of a playlist row, over its subtask.
    /// </summary>
    public class PlaylistItemViewModel : ViewModelBase
    {
        public PlaylistItemViewModel(ISubtask subtask)
        {
            Subtask = subtask;
            Title = subtask.Info.Title;
        }

        public ISubtask Subtask { get; }

        public TimeSpan Duration => Subtask.Info.Duration;

        public int SpeedLimit
        {
            set { Subtask.SpeedLimit = value; }
        }

        public ICommand RemoveCommand { get; set; }
        public ICommand RemoveAllCommand { get; set; }
        public ICommand RemoveSelectedCommand { get; set; }

        /// <summary>
        /// The video waits for its turn to download.
        /// </summary>
        public void StartAndQueue()
        {
            Subtask.Wait();
        }
    }
}
