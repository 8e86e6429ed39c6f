using SplitTesting.Tests;

namespace SplitTesting
{
    /// <summary>
    /// The groups of the running split tests, for code that has no service at hand.
    /// </summary>
    public static class SplitTests
    {
        private static SplitTestingService _service;

        public static void InitWith(SplitTestingService service)
        {
            _service = service;
        }

        /// <summary>
        /// Before InitWith (the free builds run no split tests) every test is in its default group.
        /// </summary>
        public static SplitTestGroup GetSplitTestGroupFor<T>() where T : ISplitTest, new()
        {
            return _service != null ? _service.GetSplitTestGroupFor<T>() : new T().CurrentGroup;
        }
    }
}
