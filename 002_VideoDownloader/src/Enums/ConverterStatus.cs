/*
 * Three converter states: converting, paused or stopped, with nothing else.
 */
namespace VideoDownloader.Enums
{
    public enum ConverterStatus
    {
        Converting,
        Paused,
        Stopped
    }
}
