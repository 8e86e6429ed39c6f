/*
 * Builds a playlist whose videos are the parts of one episode, one for each entry of the
 * selection's quality map. It passes no parent queue, so no queue suspension holds its parts back.
 * With MaxDownloads at 1, a part starts only after the previous one has left its download step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Analytics;
using Common;
using Common.Features;
using FMDownloaderSDK;
using VideoDownloader.Model.Parsing;
using VideoDownloader.Model.Services;
using VideoDownloader.Model.TaskParameter;

namespace VideoDownloader.Model.Tasks
{
    /// <summary>
    /// A full episode given in parts: each part with a quality in the selection's map is
    /// downloaded in turn, as "name (1).mp4", "name (2).mp4", ...
    /// </summary>
    public class EpisodesTask : PlaylistTask
    {
        public EpisodesTask(ISubtaskInfo info, AbstractSelectionResult selectionResult, IBusinessFeature brandingFeature,
            bool addBranding, WatermarkService watermarkService, ApplicationSettings applicationSettings, IAnalytics analytics)
            : base(null, info, selectionResult)
        {
            MaxDownloads = 1;
            var extension = Path.GetExtension(info.OutputName);
            // Example: an output of C:\v\show.mp4 gives the parts C:\v\show (1).mp4, C:\v\show
            // (2).mp4 and so on, numbered in the map's enumeration order.
            var name = Path.Combine(Path.GetDirectoryName(info.OutputName) ?? string.Empty, Path.GetFileNameWithoutExtension(info.OutputName));
            var number = 0;
            foreach (var part in selectionResult.VideoQualityInfoMap)
            {
                number++;
                var duration = TimeSpan.FromSeconds(part.Key.m_duration);
                var partResult = new VideoSelectionResult(part.Key, new Link(part.Value, duration),
                    $"{name} ({number}){extension}",
                    info.SelectedAction, info.OutputType, duration, PersistentParameters.NotPersistent, info.NeedToExportToiTunes, false)
                {
                    VideoQualityInfoMap = new Dictionary<SingleVideoInfo, QualityInfo> { { part.Key, part.Value } }
                };
                // Each part starts afresh and is not a playlist item, so TaskInfo keeps the
                // numbered name as its output as it stands.
                Add(new VideoTask(new TaskInfo(partResult, false, false), partResult, brandingFeature, addBranding,
                    watermarkService, applicationSettings, analytics));
            }
        }
    }
}
