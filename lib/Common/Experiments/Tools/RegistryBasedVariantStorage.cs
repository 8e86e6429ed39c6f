using Common.Tools;

namespace Common.Experiments.Tools
{
    /// <summary>
    /// Keeps each experiment's group in a registry value named for the experiment.
    /// </summary>
    public class RegistryBasedVariantStorage
    {
        private readonly IRegedit _regedit;

        public RegistryBasedVariantStorage(IRegedit regedit)
        {
            _regedit = regedit;
        }

        /// <summary>
        /// Null when no group is stored.
        /// </summary>
        public string GetVariant(string experimentIdentifier)
        {
            using (var session = _regedit.OpenReadonlySession())
            {
                return session.GetValue(experimentIdentifier);
            }
        }

        public void SetVariant(string experimentIdentifier, string groupName)
        {
            using (var session = _regedit.OpenSession())
            {
                session.SetValue(experimentIdentifier, groupName);
            }
        }
    }
}
