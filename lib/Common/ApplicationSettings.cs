using System;

namespace Common
{
    /// <summary>
    /// The running application's settings for a build type.
    /// </summary>
    public class ApplicationSettings
    {
        public enum ApplicationType
        {
            Release
        }

        private readonly ApplicationType _applicationType;

        public ApplicationSettings(ApplicationType applicationType)
        {
            _applicationType = applicationType;
            Instance = this;
        }

        /// <summary>
        /// The settings built last, for code that is not handed them.
        /// </summary>
        public static ApplicationSettings Instance { get; private set; }

        public Guid UserID { get; set; }
        public string Version { get; set; }
        public string CurrentApplicationShortName { get; set; }

        /// <summary>
        /// Whether the user allowed usage statistics; analytics send nothing while it is false.
        /// </summary>
        public bool IsStatisticsInstalled { get; set; }
    }
}
