using System;
using System.Threading;
using System.Windows.Threading;
using Xunit;

namespace VideoDownloader.Tests
{
    /// <summary>
    /// One dispatcher thread for the whole test run, standing for the program's UI thread. Mono
    /// runs one Dispatcher.Run per process, its Dispatcher.Invoke does not return across threads
    /// and its BeginInvoke does, so calls go through BeginInvoke and wait.
    /// </summary>
    internal static class UiThread
    {
        public static readonly Dispatcher Dispatcher = Start();

        public static T Run<T>(Func<T> action)
        {
            var result = default(T);
            Exception error = null;
            var done = new ManualResetEventSlim();
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                try { result = action(); }
                catch (Exception ex) { error = ex; }
                done.Set();
            }));
            Assert.True(done.Wait(TimeSpan.FromSeconds(30)));
            if (error != null) throw error;
            return result;
        }

        public static void Run(Action action) => Run(() => { action(); return 0; });

        private static Dispatcher Start()
        {
            var ready = new ManualResetEventSlim();
            Dispatcher dispatcher = null;
            new Thread(() =>
            {
                dispatcher = Dispatcher.CurrentDispatcher;
                ready.Set();
                Dispatcher.Run();
            }) { IsBackground = true }.Start();
            ready.Wait();
            return dispatcher;
        }
    }
}
