using System.Threading;

namespace Common.Tools.SplashScreen
{
    /// <summary>
    /// The splash screen, shown by the program's launcher, stays until the program releases the
    /// named semaphore it waits on.
    /// </summary>
    public class SplashScreenFinalyzer
    {
        public static readonly SplashScreenFinalyzer ForFvd = new SplashScreenFinalyzer(@"Global\DorteTraSplashScreen");

        private readonly string _semaphoreName;

        public SplashScreenFinalyzer(string semaphoreName)
        {
            _semaphoreName = semaphoreName;
        }

        public void ReleaseSplashScreenSemaphore()
        {
            Semaphore semaphore;
            if (!Semaphore.TryOpenExisting(_semaphoreName, out semaphore)) return;
            using (semaphore)
            {
                semaphore.Release();
            }
        }
    }
}
