/*
 * Carries an integer rating that GoogleAnalyticsSender sends as the label text.
 */
namespace Analytics.Events.FVC
{
    public class FeedbackSentEvent : IEvent
    {
        public FeedbackSentEvent(int rate)
        {
            Rate = rate;
        }

        public int Rate { get; }
    }
}
