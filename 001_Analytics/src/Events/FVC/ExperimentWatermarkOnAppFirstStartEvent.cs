/*
 * Carries a case name that is sent unchanged as the watermark experiment's action.
 */
namespace Analytics.Events.FVC
{
    public class ExperimentWatermarkOnAppFirstStartEvent : IEvent
    {
        public ExperimentWatermarkOnAppFirstStartEvent(string caseName)
        {
            CaseName = caseName;
        }

        public string CaseName { get; }
    }
}
