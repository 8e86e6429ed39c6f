namespace VideoDownloader.Mediator
{
    using System;

    /// <summary>
    /// Process-wide message hub: screens register callbacks per ViewModelMessage and are called in
    /// registration order.
    /// </summary>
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

        /// <summary>
        /// The lock object is never taken here, so Register and NotifyColleagues are not
        /// synchronized.
        /// </summary>
        private volatile Object _locker = new Object();

        private MultiDictionary<Enums.ViewModelMessage, Action<Object>> _linksList = new MultiDictionary<Enums.ViewModelMessage, Action<Object>>();

        /// <summary>
        /// Registrations are never removed and the same callback may be added twice, running twice
        /// per message.
        /// </summary>
        public void Register(Action<Object> callback, Enums.ViewModelMessage message)
        {
            this._linksList.Add(message, callback);
        }


        /// <summary>
        /// Messages without subscribers are ignored; a throwing callback stops the remaining ones.
        /// </summary>
        public void NotifyColleagues(Enums.ViewModelMessage message, Object args)
        {
            if (this._linksList.ContainsKey(message))
            {
                foreach (var callback in this._linksList[message])
                {
                    callback(args);
                }
            }
        }
    }
}
