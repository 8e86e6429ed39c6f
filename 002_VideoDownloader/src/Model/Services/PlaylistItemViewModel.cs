/*
 * Shows one playlist subtask in a row and turns its progress, state and action events into
 * property-change notifications. The properties read the subtask on every access instead of
 * caching values, so each notification only tells the bindings to read again.
 */
using System;
using System.Windows.Input;
using Common.ViewModels;
using DownloaderCommon;
using VideoDownloader.Model.Enums;
using VideoDownloader.Model.Subtasks;
using VideoDownloader.ViewModels;

namespace VideoDownloader.Model.Services
{
    /// <summary>
    /// One video of a playlist row, over its subtask: its progress, its state as the row's
    /// templates show it, and its file's commands.
    /// </summary>
    public class PlaylistItemViewModel : ViewModelBase
    {
        public PlaylistItemViewModel(ISubtask subtask)
        {
            Subtask = subtask;
            Title = subtask.Info.Title;
            subtask.ProgressChanged += (sender, e) => OnPropertyChanged("Progress");
            // A state change can alter the finished, failed and converting flags and both file
            // commands, so all five are raised.
            subtask.StateChanged += (sender, e) =>
            {
                OnPropertyChanged("IsFinished");
                OnPropertyChanged("IsFailed");
                OnPropertyChanged("IsConverting");
                OnPropertyChanged("PlayCommand");
                OnPropertyChanged("OpenFolderCommand");
            };
            subtask.ActionChanged += (sender, e) => OnPropertyChanged("IsConverting");
        }

        public ISubtask Subtask { get; }

        public TimeSpan Duration => Subtask.Info.Duration;

        public int Progress => (int)Subtask.Progress;
        public bool IsFinished => Subtask.State == State.Finished;
        public bool IsFailed => Subtask.State == State.Error;
        /// <summary>
        /// Working at any action other than Download counts as converting, for example Extract or
        /// Encode.
        /// </summary>
        public bool IsConverting => Subtask.State == State.Working && Subtask.CurrentAction != TaskAction.Download;
        /// <summary>
        /// Each read builds a new command, and the StateChanged notification makes bindings fetch a
        /// fresh one.
        /// </summary>
        public ICommand PlayCommand => TaskFileCommands.Play(Subtask);
        public ICommand OpenFolderCommand => TaskFileCommands.ShowInFolder(Subtask);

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
