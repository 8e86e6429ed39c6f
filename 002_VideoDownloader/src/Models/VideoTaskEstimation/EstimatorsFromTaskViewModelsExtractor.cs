/*
 * Turns the observable list of task view models into estimators and tells listeners when estimates
 * may have changed. GetEstimators rebuilds the estimators from scratch on each call, so they cover
 * only the tasks working at that moment. Separately, the collection's Add and Remove notifications
 * attach and detach a progress handler on each added or removed non-parsing task. Any progress
 * change then raises EstimationChanged with no details, and the listener calls GetEstimators again
 * to get fresh figures.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Common.Extensions;
using DownloaderCommon;
using DownloaderCommon.CustomEventArgs;
using VideoDownloader.Model.Tasks;
using VideoDownloader.Models.VideoTaskEstimation.Data;
using VideoDownloader.Models.VideoTaskEstimation.Estimators;
using VideoDownloader.ViewModels;

namespace VideoDownloader.Models.VideoTaskEstimation
{
    public class EstimatorsFromTaskViewModelsExtractor : IEstimatorsProvider
    {
        private readonly ObservableCollection<ITaskViewModel> _videoTasks;
        public event EventHandler EstimationChanged;

        public EstimatorsFromTaskViewModelsExtractor(ObservableCollection<ITaskViewModel> videoTasks)
        {
            _videoTasks = videoTasks;
            _videoTasks.CollectionChanged += VideoTasksCollectionChanged;
        }

        public IEnumerable<IEstimator> GetEstimators()
        {
            var estimators = new List<IEstimator>();
            foreach (var taskViewModel in _videoTasks)
            {
                // Parsing view models, tasks not in the Working state and tasks whose estimate is
                // TimeSpan.MaxValue are skipped, so they add nothing to a summed total.
                if (taskViewModel is ParsingViewModel || !IsWork(taskViewModel.Task) || taskViewModel.Task.EstimatedTime == TimeSpan.MaxValue)
                {
                    continue;
                }
                // Playlist view models get the plain playlist estimator. Every other view model is
                // treated as a single video, and its task must implement ISubtask.
                if (taskViewModel is PlaylistViewModel)
                {
                    var estimator = new PlayListVideoEstimator(new PlaylistEstimationData(taskViewModel.Task));
                    estimators.Add(estimator);
                }
                else
                {
                    var estimator = new SingleVideoEstimator(new SingleVideoEstimationData(taskViewModel.Task));
                    estimators.Add(estimator);
                }
            }
            return estimators;
        }

        private void VideoTasksCollectionChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            switch (notifyCollectionChangedEventArgs.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    ExtractEstimableTaskViewModelsFrom(notifyCollectionChangedEventArgs.NewItems).ForEach(
                        vt => vt.Task.ProgressChanged += HandleTaskProgressChanged
                    );
                    break;
                case NotifyCollectionChangedAction.Remove:
                    ExtractEstimableTaskViewModelsFrom(notifyCollectionChangedEventArgs.OldItems).ForEach(
                        vt => vt.Task.ProgressChanged -= HandleTaskProgressChanged
                    );
                    break;
            }
        }

        private IEnumerable<ITaskViewModel> ExtractEstimableTaskViewModelsFrom(IEnumerable collection)
        {
            // OfType drops items that are not ITaskViewModel, and parsing view models are
            // excluded, matching the skip in GetEstimators.
            return from taskViewModel in collection.OfType<ITaskViewModel>()
                where !(taskViewModel is ParsingViewModel)
                select taskViewModel;
        }

        private void HandleTaskProgressChanged(object sender, ProgressChangedEventArgs progressChangedEventArgs)
            => EstimationChanged?.Invoke(this, EventArgs.Empty);

        private static bool IsWork(ITask task) => task.State != null && task.State == State.Working;
    }
}
