namespace Common.Interfaces
{
    /// <summary>
    /// Ends the running program.
    /// </summary>
    public interface IApplicationShutdown
    {
        void Shutdown();
    }
}
