/*
 * Event with no data, reported under Speed Pack with a fixed purchase-form label.
 */
namespace Analytics.Events.FVC
{
    public class GiraffeSpeedPackShowFormEvent : IEvent
    {
    }
}
