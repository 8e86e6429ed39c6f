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
        }
    }
}
