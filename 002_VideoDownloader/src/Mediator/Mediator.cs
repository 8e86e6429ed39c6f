/*
 * Provides a process-wide message hub that keeps a list of callbacks for each `ViewModelMessage`.
 * `Register` appends a callback, and `NotifyColleagues` calls every callback registered for the
 * message synchronously, on the caller's thread, with the same argument object. Messages that have
 * no registrations are ignored. There is no way to unregister, so each callback stays referenced
 * for as long as the singleton lives.
 */
namespace VideoDownloader.Mediator
{
    using System;

    public sealed class Mediator
    {
        private static readonly Mediator instance;
        static Mediator()
        {
            instance = new Mediator();
        }

        private Mediator()
        {
        }

        public static Mediator Instance
        {
            get
            {
                return instance;
            }
        }

        private MultiDictionary<Enums.ViewModelMessage, Action<Object>> _callbacks = new MultiDictionary<Enums.ViewModelMessage, Action<Object>>();

        public void Register(Action<Object> callback, Enums.ViewModelMessage message)
        {
            this._callbacks.Add(message, callback);
        }


        public void NotifyColleagues(Enums.ViewModelMessage message, Object args)
        {
            if (this._callbacks.ContainsKey(message))
            {
                foreach (var callback in this._callbacks[message])
                {
                    callback(args);
                }
            }
        }
    }
}
