namespace Common.Tools
{
    /// <summary>
    /// Which set of servers the program talks to.
    /// </summary>
    public enum ApplicationEnvironment
    {
        Production,
        Staging
    }

    public interface IEnvironmentProvider
    {
        ApplicationEnvironment GetEnvironment();
    }

    public class AlwaysProductionEnvironmentProvider : IEnvironmentProvider
    {
        public ApplicationEnvironment GetEnvironment()
        {
            return ApplicationEnvironment.Production;
        }
    }
}
