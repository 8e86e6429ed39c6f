/*
 * Stores the variant with a fixed prefix added, so "A" becomes "6_v2_A"; this is sent as the
 * experiment action.
 */
namespace Analytics.Events.FVC
{
    public class ExperimentWatermarkOnAppStartEvent : IEvent
    {
        private const string Prefix = "6_v2_";

        public ExperimentWatermarkOnAppStartEvent(string variantLogo)
        {
            VariantLogo = Prefix + variantLogo;
        }

        public string VariantLogo { get; }
    }
}
