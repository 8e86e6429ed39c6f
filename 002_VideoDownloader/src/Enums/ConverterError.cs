/*
 * Converter error kinds: none, initialization failed, cannot save, conversion failed.
 */
namespace VideoDownloader.Enums
{
    public enum ConverterError
    { 
        None,
        InitializationFailed,
        CannotSave,
        ConversionFailed
    }
}
