namespace Monetization.Payments.PriceProvidersInterfaces
{
    /// <summary>
    /// A pack sold at a discount: the price to pay and the price before the discount.
    /// </summary>
    public interface ISingleDiscountPriceProvider
    {
        decimal GetPriceWithDiscount();
        decimal GetPriceWithoutDiscount();
    }

    /// <summary>
    /// The prices of a pack sold by subscription: a short and a long period, and for ever.
    /// </summary>
    public interface ISubscriptionPricesProvider
    {
        decimal GetInitialShortPeriodPrice();
        decimal GetShortPeriodPrice();
        int GetShortPeriodLength();
        string GetShortPeriodUnit();
        decimal GetInitialLongPeriodPrice();
        decimal GetLongPeriodPrice();
        int GetLongPeriodLength();
        string GetLongPeriodUnit();
        decimal GetUnlimitedPeriodPrice();
    }

    public interface IDiscountPriceProvider
    {
        decimal GetDiscountPrice();

        /// <summary>
        /// Per cent.
        /// </summary>
        int GetDiscount();
    }
}
