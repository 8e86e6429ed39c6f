/*
 * Provides helpers that pick a free output file or folder name by appending a number, create the
 * parent folder of an output path, and choose an output extension based on the download action.
 */
namespace VideoDownloader.Tools
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using VideoDownloader.Enums;
    using VideoDownloader.Models;


    public static class FilenameTools
    {
        /// <summary>
        /// Each candidate is built from the original base name, so the suffix is replaced rather
        /// than stacked. For example, if `a.mp4` and `a (1).mp4` exist, the result is `a (2).mp4`,
        /// not `a (1) (2).mp4`. A path that does not exist is returned unchanged.
        /// </summary>
        public static string AddIndexToExistingFile(string outputFile)
        {
            int index = 1;


            var outputFileWithoutExt = Path.GetFileNameWithoutExtension(outputFile);

            while (File.Exists(outputFile))
            {
                var withIndex = outputFileWithoutExt + String.Format(" ({0})", index);
                outputFile = Path.Combine(Path.GetDirectoryName(outputFile) ?? String.Empty, withIndex + Path.GetExtension(outputFile));
                index++;
            }
            return outputFile;
        }

        /// <summary>
        /// Works the same way as the file variant, but without an extension: if `Out` and `Out (1)`
        /// exist, the result is `Out (2)`.
        /// </summary>
        public static string AddIndexToExistingFolder(string outputFolder)
        {
            int index = 1;

            var folderName = Path.GetFileName(outputFolder);

            while (Directory.Exists(outputFolder))
            {
                var withIndex = folderName + String.Format(" ({0})", index);
                outputFolder = Path.Combine(Path.GetDirectoryName(outputFolder) ?? String.Empty, withIndex);
                index++;
            }
            return outputFolder;
        }

        /// <summary>
        /// The argument is a file path, and only its parent directory is created. Returns `false`
        /// for a blank path or when the directory cannot be created.
        /// </summary>
        public static bool CheckOutputFolder(string path)
        {
            if (String.IsNullOrWhiteSpace(path))
            {
                return false;
            }
            try
            {
                var target = Path.GetDirectoryName(path);
                if (!Directory.Exists(target))
                {
                    Directory.CreateDirectory(target);
                }
                return true;
            }
            catch (Exception)
            {
                Trace.WriteLine("Cannot create folder");
                return false;
            }
        }

        /// <summary>
        /// Downloading takes the link's video type, extracting audio takes its audio type, and
        /// converting uses only `conversionOutput`. Any other action yields an empty string.
        /// </summary>
        public static string GetExtensionByLinkAndAction(DownloadAction action, Link link, ConversionOutput conversionOutput)
        {
            switch (action)
            {
                case DownloadAction.Download:
                    return link.VideoType.GetExtension();
                case DownloadAction.ExtractAudio:
                    return link.AudioType.GetExtension();
                case DownloadAction.DownloadAndConvert:
                    return conversionOutput.GetExtension();
                default:
                    return String.Empty;
            }
        }
    }
}
