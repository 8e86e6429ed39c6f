/*
 * Maps an analytics event kind to a fixed event-name string and can prepend a "first_" marker. The
 * enum picks one of three base names, and BuildEventName turns it into the final name without
 * keeping any state.
 */
namespace Common.Tools
{
    enum AnalyticsEventType
    {
        ShowFakeInMainWindow = 0,
        ClickFakeInMainWindow = 1,
        CloseFakeInMainWindow = 2,
    }

    class EventNamesBuilder
    {
        //names for event names
        const string _shownFakeUpdateMainWindowBanner = "shown_fake_update_tray_banner_";
        const string _clickFakeUpdateMainWindowBanner = "clicked_fake_update_tray_banner_";
        const string _closeFakeUpdateMainWindowBanner = "closed_fake_update_tray_banner_";

        const string _prefixFirst = "first_";

        /// <summary>
        /// The flag works in reverse: passing false adds the prefix, and passing true returns the
        /// base name unchanged.
        /// </summary>
        public static string BuildEventName(AnalyticsEventType eventType,bool isNotWithFirstPrefix)
        {
            string eventNameMain = "";

            switch (eventType)
            {
                case AnalyticsEventType.ShowFakeInMainWindow:
                    eventNameMain = _shownFakeUpdateMainWindowBanner;
                    break;

                case AnalyticsEventType.ClickFakeInMainWindow:
                    eventNameMain = _clickFakeUpdateMainWindowBanner;
                    break;

                case AnalyticsEventType.CloseFakeInMainWindow:
                    eventNameMain = _closeFakeUpdateMainWindowBanner;
                    break;
                // An enum value outside the three cases leaves the base empty, so the result is
                // just "first_" or an empty string.
                default:
                    break;
            }


            // For example, ClickFakeInMainWindow with false gives
            // "first_clicked_fake_update_tray_banner_".
            if (!isNotWithFirstPrefix)
                return _prefixFirst + eventNameMain;
            else
                return eventNameMain;

                
        }
    }
}
