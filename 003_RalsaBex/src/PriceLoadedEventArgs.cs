/*
 * Event data carrying a whole-number price, set only at construction.
 */
using System;

namespace RalsaBex
{
    public class PriceLoadedEventArgs : EventArgs
    {
        public int Price { get; private set; }

        public PriceLoadedEventArgs(int price)
        {
            Price = price;
        }
    }
}
