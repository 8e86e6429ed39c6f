using System;
using System.Collections.Generic;

namespace Common.Mediator
{
    /// <summary>
    /// Process-wide message hub for one message type: callbacks registered for a message run in
    /// registration order each time it is sent; a message nobody registered for is dropped.
    /// </summary>
    public sealed class Mediator<T>
    {
        private readonly Dictionary<T, List<Action<object>>> _callbacks = new Dictionary<T, List<Action<object>>>();

        public static Mediator<T> Instance { get; } = new Mediator<T>();

        private Mediator()
        {
        }

        public void Register(Action<object> callback, T message)
        {
            if (!_callbacks.TryGetValue(message, out var callbacks))
            {
                _callbacks[message] = callbacks = new List<Action<object>>();
            }
            callbacks.Add(callback);
        }

        public void NotifyColleagues(T message, object args = null)
        {
            if (_callbacks.TryGetValue(message, out var callbacks))
            {
                foreach (var callback in callbacks.ToArray())
                {
                    callback(args);
                }
            }
        }
    }
}
