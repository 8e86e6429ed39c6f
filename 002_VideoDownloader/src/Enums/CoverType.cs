/*
 * Two cover kinds, Normal and Safe, with no data attached.
 */
namespace VideoDownloader.Enums
{
    public enum CoverType
    {
        Normal,
        Safe
    }
}
