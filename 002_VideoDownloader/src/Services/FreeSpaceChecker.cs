/*
 * Decides whether the output folder, and for conversion work the temp folder, has room for a task.
 * A checker is built in one of three ways: from a folder and a known size, from one picked video
 * link, or from an action with a set of links. Check then compares free space with NecessarySpace,
 * which is worked out from the action and from size estimates for the links. The folder service,
 * temp folder and estimator are settable properties and fall back to defaults when left unset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Services;
using VideoDownloader.Model;
using VideoDownloader.Model.Conversion;
using VideoDownloader.Model.Enums;
using VideoDownloader.Model.Parsing;
using VideoDownloader.Enums;

namespace VideoDownloader.Services
{
    public class FreeSpaceChecker
    {
        private readonly TaskAction _action;
        private readonly ConversionType _conversionType;
        private readonly string _outputFolder;
        private readonly double _totalSize;
        private readonly IEnumerable<Link> _links; // set of links of video(s)
        /// <summary>
        /// Zero or less means the value is not yet known; NecessarySpace then computes it and keeps
        /// it.
        /// </summary>
        private double _necessarySpace;
        private IOutputSizeEstimator _estimator;
        private IFolderInfoService _infoService;
        private string _tempFolder;

        /// <summary>
        /// Fixed requirement: a positive necessarySpace is returned by NecessarySpace without
        /// making any estimate.
        /// </summary>
        public FreeSpaceChecker(string outputFolder, double necessarySpace)
        {
            InfoService.CheckPath(outputFolder);
            _outputFolder = outputFolder;
            _necessarySpace = necessarySpace;
        }

        /// <summary>
        /// Single video: the size comes from that one link, and the output folder is the directory
        /// of the chosen output path.
        /// </summary>
        public FreeSpaceChecker(VideoSelectionResult result, Link link)
        {
            if (result == null)
            {
                throw new ArgumentNullException("result");
            }
            if (link == null)
            {
                throw new ArgumentNullException("link");
            }

            // The picker's choice, as the action the task ends with.
            _action = result.SelectedAction.ToLastTaskAction();
            _conversionType = result.OutputType.ToConversionType();
            _outputFolder = System.IO.Path.GetDirectoryName(result.OutputPath);
            _links = new[] { link };
            _totalSize = link.Size;
        }

        /// <summary>
        /// Several links: the total size is the sum of their sizes.
        /// </summary>
        public FreeSpaceChecker(TaskAction action, string outputFolder, ConversionType conversionType, IEnumerable<Link> links)
        {
            _action = action;
            _conversionType = conversionType;
            InfoService.CheckPath(outputFolder);
            _outputFolder = outputFolder;

            if (links == null)
            {
                throw new ArgumentNullException("links");
            }
            // Materializes the links once, so Sum here and the estimator later enumerate the same
            // items.
            IList<Link> list = links as IList<Link> ?? links.ToList();
            _links = list;
            _totalSize = list.Sum(link => link.Size);
        }

        /// <summary>
        /// Each read while unset builds a fresh FolderInfoService; only an assigned service is
        /// kept.
        /// </summary>
        public IFolderInfoService InfoService
        {
            get { return _infoService ?? new FolderInfoService(); }
            set { _infoService = value; }
        }

        public string TempFolder
        {
            // With no folder set, the system temp path is used.
            get { return _tempFolder ?? System.IO.Path.GetTempPath(); }
            set { _tempFolder = value; }
        }

        public IOutputSizeEstimator Estimator
        {
            // The default estimator is built with a null argument.
            get { return _estimator ?? new OutputSizeEstimator(null); }
            set { _estimator = value; }
        }

        public FreeSpaceCheckingResult Check()
        {
            // Reading this first computes and caches NecessarySpace before any branch runs.
            bool enoughSpaceOnOutputPath = this.EnoughFreeSpaceOnOutputPath;

            // check download output path
            if (_action == TaskAction.Download)
            {
                if (!enoughSpaceOnOutputPath)
                {
                    return FreeSpaceCheckingResult.NoFreeSpaceOnOutputPath;
                }
                return FreeSpaceCheckingResult.EnoughFreeSpace;
            }

            // extract, convert or encode
            if (InfoService.TempFolderIsOnSameSystemDisk(_outputFolder))
            {
                if (!enoughSpaceOnOutputPath)
                {
                    return FreeSpaceCheckingResult.NoFreeSpaceOnTempPath;
                }
                return FreeSpaceCheckingResult.EnoughFreeSpace;
            }
            // not on same system drive
            if (enoughSpaceOnOutputPath && this.EnoughFreeSpaceOnTempPath) // both drives are ok
            {
                return FreeSpaceCheckingResult.EnoughFreeSpace;
            }
            if (!enoughSpaceOnOutputPath)
            {
                return FreeSpaceCheckingResult.NoFreeSpaceOnOutputPath;
            }
            return FreeSpaceCheckingResult.NoFreeSpaceOnTempPath;
        }

        public double NecessarySpace
        {
            get
            {
                // Only positive values are cached, so a computed zero is recomputed on every read.
                if (_necessarySpace > 0)
                {
                    return _necessarySpace;
                }
                double necessary = 0;
                switch (_action)
                {
                    case TaskAction.Extract:
                        necessary = this.ExtractedAudioSize;
                        break;

                    // A download needs only the size of its links, and it returns without caching.
                    case TaskAction.Download:
                        return _totalSize;

                    case TaskAction.Convert:
                    case TaskAction.Encode:
                        necessary = this.EstimatedVideoSize;
                        break;
                }
                // Example: converting links of total size 200 to an estimated 300, with temp on
                // the same disk as output, needs 300 + 200 = 500. An action not listed in the
                // switch starts from 0.
                if (InfoService.TempFolderIsOnSameSystemDisk(_outputFolder))
                {
                    necessary += _totalSize;
                }
                _necessarySpace = necessary;
                return _necessarySpace;
            }
        }

        public double FreeSpaceOnTempPath
        {
            get
            {
                // This is the service's figure divided by 1024, so link sizes, estimates and
                // NecessarySpace must use that same unit.
                return InfoService.AvailableFreeSpace(this.TempFolder) / 1024;
            }
        }

        public double FreeSpaceOnOutputPath
        {
            get
            {
                return InfoService.AvailableFreeSpace(_outputFolder) / 1024;
            }
        }

        private bool EnoughFreeSpaceOnOutputPath
        {
            get
            {
                // The comparison is strictly greater, so free space exactly equal to the need
                // counts as not enough.
                return this.FreeSpaceOnOutputPath > this.NecessarySpace;
            }
        }

        private bool EnoughFreeSpaceOnTempPath
        {
            get
            {
                // The temp folder must hold the downloaded links themselves, not the converted
                // result.
                return this.FreeSpaceOnTempPath > _totalSize;
            }
        }

        private double ExtractedAudioSize
        {
            get
            {
                return Estimator.AudioSize(_links);
            }
        }

        private double EstimatedVideoSize
        {
            get
            {
                return Estimator.VideoSize(_links, _conversionType);
            }
        }
    }
}
