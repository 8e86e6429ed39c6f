/*
 * Contract for starting a pack price load whose outcome arrives through its events.
 */
using System;

namespace RalsaBex
{
    public interface IPackPriceLoader
    {
        event PriceLoadedEventHandler PriceLoaded;
        event EventHandler ErrorOccured;

        void LoadPriceAsync();
    }
}
