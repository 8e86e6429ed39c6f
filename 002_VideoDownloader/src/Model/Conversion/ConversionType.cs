namespace VideoDownloader.Model.Conversion
{
    /// <summary>
    /// The format a downloaded video is converted to; None keeps it as downloaded.
    /// </summary>
    public enum ConversionType
    {
        None,
        MP3,
        AVI,
        MKV
    }
}
