/*
 * Two click events that carry the watermark flag. GoogleAnalyticsSender labels both "card",
 * sending unlimited as gold_19_price_selected and one-year as gold_9_price_selected.
 */
namespace Analytics.Events.FVC
{
    public class GoldPackFastSpringUnlimitedClickEvent : CustomWatermarkTaggedEvent
    {
        public GoldPackFastSpringUnlimitedClickEvent(bool isCustomWatermark) : base(isCustomWatermark) { }
    }

    public class GoldPackFastSpringOneYearClickEvent : CustomWatermarkTaggedEvent
    {
        public GoldPackFastSpringOneYearClickEvent(bool isCustomWatermark) : base(isCustomWatermark) { }
    }
}
