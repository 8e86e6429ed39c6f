/*
 * JSON settings for when a tray notification appears and how long it stays. The timing fields are
 * days, minutes or seconds, as their names state.
 */
using System.ComponentModel;
using Newtonsoft.Json;


namespace ProductUpdater.Model
{
	[JsonObject]
	public class FakeUpdateTray
	{
		/// <summary>
		/// The JSON key is spelled differently from the property, and only the key is matched.
		/// </summary>
		[JsonProperty("FakeUpdateFistShowInDays")]
		public double FakeUpdateFirstShownInDays { get; set; }

		[JsonProperty("CycleIntervalInDays")]
		public double CycleIntervalInDays { get; set; }

		[JsonProperty("IntervalBetweenProductsInMinutes")]
		public double IntervalBetweenProductsInMinutes { get; set; }

		[JsonProperty("Enabled")]
		public bool IsEnabled { get; set; }

		[JsonProperty("FakeUpdateTrayTimeShownInSec")]
		public int FakeUpdateTrayTimeShownInSec { get; set; }

		/// <summary>
		/// Stays 1 when the JSON omits this key.
		/// </summary>
		[JsonProperty("FakeUpdateFirstShownSinceDaysAfterInstallation")]
		public double FakeUpdateFirstShownSinceDaysAfterInstallation { get; set; } = 1;

		/// <summary>
		/// Populate sets -1 when the key is absent, so an absent key does not leave null.
		/// </summary>
		[DefaultValue(-1), JsonProperty("UpdateDayOfWeek", DefaultValueHandling = DefaultValueHandling.Populate)]
		public int? UpdateDayOfWeek { get; set; }
	}
}
