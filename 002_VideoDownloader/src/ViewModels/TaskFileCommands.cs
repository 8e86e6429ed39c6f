using System.Diagnostics;
using System.IO;
using System.Windows.Input;
using Common.Commands;
using VideoDownloader.Model.Tasks;

namespace VideoDownloader.ViewModels
{
    /// <summary>
    /// The commands of a download's file, for the rows that show it: play it with the program the
    /// shell gives it, or show it selected in its folder. Both wait for the file to be there.
    /// </summary>
    internal static class TaskFileCommands
    {
        public static ICommand Play(ITask task)
        {
            return new DelegateCommand(() => Process.Start(task.Info.OutputName), () => File.Exists(task.Info.OutputName));
        }

        public static ICommand ShowInFolder(ITask task)
        {
            return new DelegateCommand(() => Process.Start("explorer.exe", "/select, \"" + Path.GetFullPath(task.Info.OutputName) + "\""),
                () => File.Exists(task.Info.OutputName));
        }
    }
}
