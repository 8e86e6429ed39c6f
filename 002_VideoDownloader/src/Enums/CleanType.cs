/*
 * Three choices of what to clean: only temp, only output, or all.
 */
namespace VideoDownloader.Enums
{
    public enum CleanType
    {
        OnlyTemp,
        OnlyOutput,
        All,
    }
}
