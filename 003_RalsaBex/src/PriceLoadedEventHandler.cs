/*
 * Declares the handler signature carrying PriceLoadedEventArgs.
 */
namespace RalsaBex
{
    public delegate void PriceLoadedEventHandler(object sender, PriceLoadedEventArgs eventArgs);
}
