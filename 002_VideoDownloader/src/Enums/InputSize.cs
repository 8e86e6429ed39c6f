namespace VideoDownloader.Enums
{
    /// <summary>
    /// Unit in which a size value is given.
    /// </summary>
    public enum InputSize
    {
        Bytes,
        Kilobytes,
        Megabytes
    }
}
