/*
 * Two click events that carry the watermark flag. GoogleAnalyticsSender labels both "paypal",
 * sending unlimited as gold_19_price_selected and one-year as gold_9_price_selected.
 */
namespace Analytics.Events.FVC
{
    public class GoldPackPayPalUnlimitedClickEvent : CustomWatermarkTaggedEvent
    {
        public GoldPackPayPalUnlimitedClickEvent(bool isCustomWatermark) : base(isCustomWatermark) { }
    }

    public class GoldPackPayPalOneYearClickEvent : CustomWatermarkTaggedEvent
    {
        public GoldPackPayPalOneYearClickEvent(bool isCustomWatermark) : base(isCustomWatermark) { }
    }
}
