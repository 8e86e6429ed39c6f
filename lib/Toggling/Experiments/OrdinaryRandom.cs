using System;

namespace Toggling.Experiments
{
    /// <summary>
    /// The random source experiments roll their groups with.
    /// </summary>
    public class OrdinaryRandom
    {
        private readonly Random _random = new Random();

        /// <summary>
        /// A number from 0 up to, not including, maxValue.
        /// </summary>
        public virtual int Next(int maxValue)
        {
            return _random.Next(maxValue);
        }
    }
}
