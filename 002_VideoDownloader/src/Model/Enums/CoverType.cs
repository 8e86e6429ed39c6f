namespace VideoDownloader.Model.Enums
{
    /// <summary>
    /// How a task's cover is shown: as it is, or hidden behind the private picture. The task rows
    /// name the two Forbidden and AdultOriginal, the queue Private and Ordinary.
    /// </summary>
    public enum CoverType
    {
        Ordinary,
        Private,
        AdultOriginal = Ordinary,
        Forbidden = Private
    }
}
