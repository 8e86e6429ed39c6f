/*
 * Shows an update window when needed and records whether its update button was clicked.
 */
namespace VideoDownloader.Services.UpdateWindow
{
    public interface IUpdateWindowRoutine
    {
        bool IsUpdateButtonClicked { get; }
        void ShowIfNeededAsync();
    }
}
