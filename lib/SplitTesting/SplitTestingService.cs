using System;
using System.Collections.Generic;
using System.Linq;
using Common.Experiments.RemoteDistribution;
using Common.Experiments.Tools;
using SplitTesting.Tests;
using Toggling.Experiments;

namespace SplitTesting
{
    /// <summary>
    /// Gives each added split test its group for this user. A group once rolled is kept in the
    /// variant storage and read back on later starts; a test the server has finished goes to the
    /// group the server forces. When the distribution can't be had, or does not name a test, the
    /// test keeps its default group and nothing is stored, so it is rolled on a later start.
    /// </summary>
    public class SplitTestingService
    {
        private readonly RegistryBasedVariantStorage _variantStorage;
        private readonly RemoteExperimentsProvider<ExperimentDistributionData> _experimentsProvider;
        private readonly OrdinaryRandom _random;
        private readonly List<ISplitTest> _splitTests = new List<ISplitTest>();

        public SplitTestingService(RegistryBasedVariantStorage variantStorage,
            RemoteExperimentsProvider<ExperimentDistributionData> experimentsProvider, OrdinaryRandom random)
        {
            _variantStorage = variantStorage;
            _experimentsProvider = experimentsProvider;
            _random = random;
        }

        /// <summary>
        /// Raised for every test once its group is set.
        /// </summary>
        public event Action<ISplitTest> SplitTestInitialized;

        /// <summary>
        /// Raised when a test is rolled for this user, before SplitTestInitialized.
        /// </summary>
        public event Action<ISplitTest> SplitTestRolledFirstTime;

        /// <summary>
        /// Raised on every start while the server forces a group, before SplitTestInitialized.
        /// </summary>
        public event Action<ISplitTest> SplitTestFinished;

        public void AddSplitTest<T>() where T : ISplitTest, new()
        {
            _splitTests.Add(new T());
        }

        public void Initialize()
        {
            var distribution = _experimentsProvider.GetData()?.Experiments ?? new Dictionary<string, ExperimentDistribution>();
            foreach (var splitTest in _splitTests)
            {
                distribution.TryGetValue(splitTest.Identifier, out var experiment);
                var storedGroup = _variantStorage.GetVariant(splitTest.Identifier);
                if (experiment?.ForcedGroup != null)
                {
                    splitTest.CurrentGroup = new SplitTestGroup(experiment.ForcedGroup);
                    SplitTestFinished?.Invoke(splitTest);
                }
                else if (storedGroup != null)
                {
                    splitTest.CurrentGroup = new SplitTestGroup(storedGroup);
                }
                else if (experiment?.Groups?.Count > 0)
                {
                    splitTest.CurrentGroup = new SplitTestGroup(Roll(experiment.Groups));
                    _variantStorage.SetVariant(splitTest.Identifier, splitTest.CurrentGroup.GroupName);
                    SplitTestRolledFirstTime?.Invoke(splitTest);
                }
                SplitTestInitialized?.Invoke(splitTest);
            }
        }

        public SplitTestGroup GetSplitTestGroupFor<T>() where T : ISplitTest
        {
            return _splitTests.OfType<T>().First().CurrentGroup;
        }

        /// <summary>
        /// Each group's chance is its weight over the sum of the weights.
        /// </summary>
        private string Roll(Dictionary<string, int> weights)
        {
            var roll = _random.Next(weights.Values.Sum());
            return weights.First(group => (roll -= group.Value) < 0).Key;
        }
    }

    /// <summary>
    /// The experiments server's answer: the experiments by identifier.
    /// </summary>
    public class ExperimentDistributionData
    {
        public Dictionary<string, ExperimentDistribution> Experiments { get; set; }
    }

    public class ExperimentDistribution
    {
        /// <summary>
        /// Group name to weight.
        /// </summary>
        public Dictionary<string, int> Groups { get; set; }

        /// <summary>
        /// Set once the experiment is over: every user is put in this group.
        /// </summary>
        public string ForcedGroup { get; set; }
    }
}
