namespace Common.Advertising
{
    /// <summary>
    /// Which version of an advertisement to show.
    /// </summary>
    public interface IAdvertisingVersionProvider
    {
    }

    /// <summary>
    /// How many times an advertisement was shown.
    /// </summary>
    public interface IAdvertisingShowCounter
    {
    }
}
