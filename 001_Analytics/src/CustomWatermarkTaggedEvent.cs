/*
 * Base class for events that carry a custom-watermark flag; GoogleAnalyticsSender uses the flag to
 * choose the event category.
 */
using Analytics.Events.FVC;

namespace Analytics
{
    public abstract class CustomWatermarkTaggedEvent : IEvent
    {
        public bool IsCustomWatermark { get; }

        protected CustomWatermarkTaggedEvent(bool isCustomWatermark)
        {
            IsCustomWatermark = isCustomWatermark;
        }
    }
}
