/*
 * Loads the video converter's experiment variants from the current user's registry when
 * constructed. The key path is built from the app type, and ReadExperiments runs once in the
 * constructor. Only the gift experiment is read.
 */
using System;
using FmUpdater;
using Microsoft.Win32;

namespace ProductUpdater.Model.Experiments
{
	public class VideoConverterExperiments
	{
		private readonly string _experimentRegistryPath;
		private const AppType _appType = AppType.VideoConverter;

		public VideoConverterExperiments()
		{
			// For example, this gives Software\Dravoto\<app name>\Content for the video converter
			// app type.
			var applicationPath = $@"Software\Dravoto\{_appType.GetString()}";
			_experimentRegistryPath =  $@"{applicationPath}\Content";

			ReadExperiments();
		}

		public IExperiment<GiftExperimentVariants> GiftExperiment { get; set; }

		/// <summary>
		///     read experiments from the shared registry key
		/// </summary>
		private void ReadExperiments()
		{
			// The default is set before the registry is read. A missing key, a missing or
			// non-string value, or text that does not parse all leave Without_Gift in place.
			GiftExperiment = new GiftExperiment<GiftExperimentVariants>(GiftExperimentVariants.Without_Gift);

			using (var sharedUserSettings = Registry.CurrentUser.OpenSubKey(_experimentRegistryPath))
			{
				// The value name is the experiment's Name, "gift". If the key is absent, the
				// null-conditional gives null and TryParse then fails.
				var variant = sharedUserSettings?.GetValue(GiftExperiment.Name) as string;
				var enumVariant = GiftExperiment.Variant;
				if (Enum.TryParse(variant, out enumVariant)) GiftExperiment.Variant = enumVariant;
			}
		}
	}
}
