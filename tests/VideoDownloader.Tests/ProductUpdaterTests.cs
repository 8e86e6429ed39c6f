/*
 * Tests three pieces of the product updater: the gift experiment variant read from the current
 * user's registry, FakeUpdateTray deserialized from JSON with defaults for absent keys, and
 * analytics event names built through reflection. The registry test restores what it touched in
 * its finally block.
 */
using System;
using Microsoft.Win32;
using Newtonsoft.Json;
using ProductUpdater.Model;
using ProductUpdater.Model.Experiments;
using Xunit;

namespace VideoDownloader.Tests
{
    public class ProductUpdaterTests
    {
        [Fact]
        public void VideoConverterExperiments_ReadsGiftVariant_KeepsDefaultWhenMissingOrUnknown()
        {
            const string appKey = @"Software\Dravoto\VideoConverter";
            // Records whether the app key already existed, so cleanup deletes the whole key only
            // if the test created it.
            var existed = Registry.CurrentUser.OpenSubKey(appKey) != null;
            var content = Registry.CurrentUser.CreateSubKey(appKey + @"\Content");
            try
            {
                // The false argument means no exception when the value is absent. With no value
                // set, the variant is Without_Gift.
                content.DeleteValue("gift", false);
                Assert.Equal(GiftExperimentVariants.Without_Gift, new VideoConverterExperiments().GiftExperiment.Variant);

                content.SetValue("gift", "With_Nextday_Gift");
                Assert.Equal(GiftExperimentVariants.With_Nextday_Gift, new VideoConverterExperiments().GiftExperiment.Variant);

                // An unknown variant name does not throw; it falls back to Without_Gift.
                content.SetValue("gift", "Some_Gift");
                Assert.Equal(GiftExperimentVariants.Without_Gift, new VideoConverterExperiments().GiftExperiment.Variant);
            }
            finally
            {
                content.DeleteValue("gift", false);
                content.Dispose();
                if (!existed) Registry.CurrentUser.DeleteSubKeyTree(appKey, false);
            }
        }

        [Fact]
        public void FakeUpdateTray_ReadsJsonKeys_AbsentKeysTakeAttributeDefaults()
        {
            // The JSON keys differ from the property names, so this checks the name mapping on
            // FakeUpdateFirstShownInDays and IsEnabled.
            var tray = JsonConvert.DeserializeObject<FakeUpdateTray>("{\"FakeUpdateFistShowInDays\":2.5,\"Enabled\":true}");
            Assert.Equal(2.5, tray.FakeUpdateFirstShownInDays);
            Assert.True(tray.IsEnabled);
            // Keys absent from the JSON keep their defaults, 1 and -1.
            Assert.Equal(1, tray.FakeUpdateFirstShownSinceDaysAfterInstallation);
            Assert.Equal(-1, tray.UpdateDayOfWeek);

            // An explicit null is accepted, so UpdateDayOfWeek can hold null.
            Assert.Null(JsonConvert.DeserializeObject<FakeUpdateTray>("{\"UpdateDayOfWeek\":null}").UpdateDayOfWeek);
        }

        [Fact]
        public void BuildEventName_AddsFirstPrefixOnlyWhenNotSuppressed()
        {
            // EventNamesBuilder and its enum are internal to the program's assembly.
            var assembly = typeof(FakeUpdateTray).Assembly;
            // The type is found by its full name, and the static method is invoked with a null
            // target.
            var build = assembly.GetType("Common.Tools.EventNamesBuilder").GetMethod("BuildEventName");
            Func<string, bool, string> name = (type, isNotWithFirstPrefix) => (string)build.Invoke(null,
                new[] { Enum.Parse(assembly.GetType("Common.Tools.AnalyticsEventType"), type), isNotWithFirstPrefix });

            // Passing false adds the first_ prefix, while true leaves the name without it. Both
            // names end with an underscore.
            Assert.Equal("first_clicked_fake_update_tray_banner_", name("ClickFakeInMainWindow", false));
            Assert.Equal("shown_fake_update_tray_banner_", name("ShowFakeInMainWindow", true));
        }
    }
}
