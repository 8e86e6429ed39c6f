// Stands for the GoCartMonad library (not served by a package registry here): only the members of
// Maybe that the program calls.
using System;

namespace GoCartMonad
{
    /// <summary>
    /// A value that may be missing; a null value is a missing one.
    /// </summary>
    public class Maybe<T>
    {
        private readonly T _value;

        public Maybe(T value)
        {
            _value = value;
        }

        /// <summary>
        /// Runs some with the value, or none when it is missing.
        /// </summary>
        public void Do(Action<T> some, Action none)
        {
            if (_value != null)
            {
                some(_value);
            }
            else
            {
                none();
            }
        }
    }
}
