/*
 * Declares the single entry through which the program hands over its events.
 */
namespace Analytics
{
    public interface IAnalytics
    {
        void HandleEvent(IEvent @event);
    }
}
