namespace VideoDownloader.ViewModels.PremiumPackActivationViewModels
{
    /// <summary>
    /// Price is in dollars; implementations may add surcharges.
    /// </summary>
    public interface IPriceGetter
    {
        /// <summary>
        /// Gets price in Dollars($).
        /// </summary>
        double Price { get; set; }
    }
}
