/*
 * Button sets, icons and results for the library's message box.
 */
namespace Common.Enums
{
    public enum DravotoDialogButton
    {
        Ok,
        YesNo
    }

    public enum DravotoDialogIcon
    {
        Information,
        Warning
    }

    public enum DravotoDialogResult
    {
        Ok,
        Yes,
        No
    }
}
