/*
 * Two-way converter outcome: success or error, with no further detail.
 */
namespace VideoDownloader.Enums
{
    public enum ConverterResult
    {
        Success,
        Error
    }
}
