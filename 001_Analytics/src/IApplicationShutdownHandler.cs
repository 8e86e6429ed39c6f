/*
 * Declares the call through which a handler is told the program is shutting down.
 */
namespace Analytics
{
    public interface IApplicationShutdownHandler
    {
        void HandleApplicationShutdown();
    }
}
