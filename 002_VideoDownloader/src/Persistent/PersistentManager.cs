/*
 * Keeps an in-memory list of persistent download tasks and writes it to, or reads it from, a
 * single file with BinaryFormatter. Callers add tasks with AddTask, and SaveState then replaces
 * the file with the whole list. LoadState swaps the list for the one read back, and ClearAllFiles
 * empties the persistent folder named in the user settings. Every file error in these methods is
 * caught and logged rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Common.Tools;
using NLog;
using VideoDownloader.Settings;
using VideoDownloader.ViewModels;

namespace VideoDownloader.Persistent
{

    public class PersistentManager
    {
        /// <summary>
        /// Returns the live list, not a copy. LoadState replaces the field, so a reference taken
        /// earlier still points at the old list.
        /// </summary>
        public IList<IPersistentTask> Tasks { get { return _persistentTasks; } }
        private List<IPersistentTask> _persistentTasks;
        private readonly string _persistentListFilename;
        private static Logger _logger = LogManager.GetCurrentClassLogger();

        public PersistentManager(string persistentListFilename)
        {
            _persistentTasks = new List<IPersistentTask>();
            _persistentListFilename = persistentListFilename;
        }

        public void AddTask(IPersistentTask task)
        {
            _persistentTasks.Add(task);
        }

        public void SaveState()
        {
            // The old file is removed first. A failed delete is only logged and the save still
            // goes ahead, and FileMode.Create below truncates an existing file anyway.
            if (File.Exists(_persistentListFilename))
            {
                try
                {
                    File.Delete(_persistentListFilename);
                    _logger.Info("Old MainPersistent file removed");
                }
                catch (Exception ex)
                {
                    _logger.WarnException("MainPersistent file hasn't been removed", ex);
                }
            }

            FilenameTools.EnsureFolder(UserSettings.DefaultFVDPath);
            FilenameTools.EnsureFolder(UserSettings.DefaultPersistentPath);
            // The file's own directory is prepared as well, because the caller's filename need not
            // lie in either of the two settings folders.
            FilenameTools.EnsureFolder(Path.GetDirectoryName(_persistentListFilename));

            try
            {
                var formatter = new BinaryFormatter();
                using (Stream stream = File.Open(_persistentListFilename, FileMode.Create))
                {
                    // Every task in the list must be serializable for BinaryFormatter, or
                    // Serialize throws and the catch below logs it.
                    formatter.Serialize(stream, _persistentTasks);
                }

                _logger.Info("Task state saved");
            }
            catch (Exception ex)
            {
                _logger.WarnException("Cannot save task state", ex);
                return;
            }
        }

        public void LoadState()
        {
            var formatter = new BinaryFormatter();
            if (File.Exists(_persistentListFilename))
            {
                try
                {
                    using (Stream stream = File.Open(_persistentListFilename, FileMode.Open))
                    {
                        // If this fails for any reason, including a file whose content is not a
                        // List of IPersistentTask, the catch leaves the previous list in place.
                        _persistentTasks = (List<IPersistentTask>)formatter.Deserialize(stream);
                    }

                    _logger.Info("Deserialization completed.");
                }
                catch (Exception)
                {
                    _logger.Warn("Deserialization failed. MainPersistentList isn't loaded");
                }
            }
            else
            {
                _logger.Warn("MainPertsistentList file not found");
            }

        }

        public void ClearAllFiles()
        {
            if (!Directory.Exists(UserSettings.DefaultPersistentPath))
            {
                Directory.CreateDirectory(UserSettings.DefaultPersistentPath);
            }

            // Only top-level files are removed, and subfolders are left alone.
            var files = Directory.GetFiles(UserSettings.DefaultPersistentPath);
            foreach (var file in files)
            {
                FileOperations.RemoveFile(file, 500);
            }
        }
    }
}
