using Analytics;

namespace SplitTesting.Tests
{
    /// <summary>
    /// A split test: its name on the experiments server and in the variant storage, its name in
    /// payment parameters, and the group this user is in.
    /// </summary>
    public interface ISplitTest
    {
        string Identifier { get; }
        string PaymentParametersIdentifier { get; }

        /// <summary>
        /// Starts as the test's default group; SplitTestingService.Initialize sets it.
        /// </summary>
        SplitTestGroup CurrentGroup { get; set; }
    }

    public class SplitTestGroup : IExperimentGroup
    {
        public SplitTestGroup(string groupName)
        {
            GroupName = groupName;
        }

        public string GroupName { get; }
    }
}
