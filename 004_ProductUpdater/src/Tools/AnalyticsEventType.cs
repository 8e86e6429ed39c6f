/*
 * Analytics event kinds for showing, clicking or closing in-window items.
 */
namespace ProductUpdater.Tools
{
	internal enum AnalyticsEventType
	{
		ShowFakeInMainWindow,
		ClickFakeInMainWindow,
		CloseFakeInMainWindow,
	}
}
