using System.Diagnostics;
using System.Windows;
using Common.Enums;

namespace Common.DravotoDialogs
{
    /// <summary>
    /// The library's message box: a title, a text and its buttons.
    /// </summary>
    public static class DravotoDialog
    {
        public static void Show(string title, string text)
        {
            MessageBox.Show(text, title);
        }

        public static DravotoDialogResult Show(string title, string text, DravotoDialogButton button, DravotoDialogIcon icon)
        {
            var result = MessageBox.Show(text, title, button == DravotoDialogButton.YesNo ? MessageBoxButton.YesNo : MessageBoxButton.OK,
                icon == DravotoDialogIcon.Warning ? MessageBoxImage.Warning : MessageBoxImage.Information);
            return result == MessageBoxResult.Yes ? DravotoDialogResult.Yes : result == MessageBoxResult.No ? DravotoDialogResult.No : DravotoDialogResult.Ok;
        }
    }

    /// <summary>
    /// The shell's "Open with" dialog, for a file no program opens.
    /// </summary>
    public static class OpenAsDialog
    {
        public static void ShowDialog(string path)
        {
            Process.Start("rundll32.exe", "shell32.dll,OpenAs_RunDLL " + path);
        }
    }
}
