/*
 * Tests three things: the RalsaBex options stored under the current user's registry key, the
 * environment provider's name mapping, and the two sale state machines. RalsaBexOptionsTests
 * clears the key's values both in its constructor and after each test, so each test starts from an
 * empty key. The state machine tests describe a run as comma-separated trigger names. They check
 * only the events raised by the last trigger, through EventsOfLastTrigger, which works by
 * reflection so that either machine fits.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Common.Tools;
using Microsoft.Win32;
using RalsaBex;
using RalsaBex.Models;
using Xunit;

namespace VideoDownloader.Tests
{
    public class RalsaBexOptionsTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so running Dispose here first clears any
        /// values left by an earlier test or run.
        /// </summary>
        public RalsaBexOptionsTests() => Dispose();

        /// <summary>
        /// Clears the values, not the key: Mono's registry refuses a second delete of one key in a process.
        /// </summary>
        public void Dispose()
        {
            // CreateSubKey opens the key and makes it when absent, so clearing works even before
            // the key exists.
            using (var key = Registry.CurrentUser.CreateSubKey(ConstantPaths.WorkDownloaderRegistryKey))
            {
                foreach (var name in key.GetValueNames())
                {
                    key.DeleteValue(name);
                }
            }
        }

        [Fact]
        public void WrittenOptions_ComeBackFromTheCurrentUsersKey_KeyAndActivationEncoded()
        {
            var options = new Options
            {
                LicenseKey = "ABCD-1234", SuperSalePackLicenseKey = "SALE-5678", PremiumPackActivated = true,
                PremiumPackAlreadyShownTimes = 3, SuperSalePackAlreadyShownTimes = 2, EnvironmentName = "Staging",
                UserCulture = "de-DE", DownloadsGiftObtained = true
            };
            options.WriteToRegistry();

            // A new Options reads back from the registry what the first one wrote.
            var read = new Options();
            // A finalizer writes every value back through the shared accessor; none may run mid-test.
            GC.SuppressFinalize(options);
            GC.SuppressFinalize(read);
            Assert.Equal(("ABCD-1234", "SALE-5678", true, 3, 2), (read.LicenseKey, read.SuperSalePackLicenseKey, read.PremiumPackActivated, read.PremiumPackAlreadyShownTimes, read.SuperSalePackAlreadyShownTimes));
            // The culture comes back as a CultureInfo named de-DE.
            Assert.Equal(("Staging", "de-DE", true), (read.EnvironmentName, read.CultureInfo.Name, read.DownloadsGiftObtained));

            using (var key = Registry.CurrentUser.OpenSubKey(ConstantPaths.WorkDownloaderRegistryKey))
            {
                // True is how the written bool would look as plain text.
                foreach (var (name, plain) in new[] { ("LicenseKey", "ABCD-1234"), ("SuperSalePackLicenseKey", "SALE-5678"), ("PremiumPackActivated", "True") })
                {
                    var raw = (string)key.GetValue(name);
                    // The plain value may appear neither in the stored string nor in its Base64
                    // decoding. FromBase64String also throws if the stored value is not Base64 at
                    // all.
                    Assert.DoesNotContain(plain, raw + Encoding.UTF8.GetString(Convert.FromBase64String(raw)));
                }
            }
        }

        [Fact]
        public void EmptyKey_GivesDefaults_AndKeepsTheNewGuid()
        {
            var options = new Options();
            GC.SuppressFinalize(options);

            // On an empty key the defaults are an empty license key, not activated, zero shows and
            // the en-US culture.
            Assert.Equal(("", false, 0, "en-US"), (options.LicenseKey, options.PremiumPackActivated, options.PremiumPackAlreadyShownTimes, options.CultureInfo.Name));
            using (var key = Registry.CurrentUser.OpenSubKey(ConstantPaths.WorkDownloaderRegistryKey))
            {
                // Constructing Options on an empty key writes a GUID into it.
                Assert.True(Guid.TryParse((string)key.GetValue("GUID"), out _));
            }
        }
    }

    public class RalsaBexEnvironmentAndSaleMachineTests
    {
        [Theory]
        [InlineData(null, ApplicationEnvironment.Production)]
        [InlineData("", ApplicationEnvironment.Production)]
        [InlineData("Staging", ApplicationEnvironment.Staging)]
        public void EnvironmentProviderFVD_MapsTheSetting(string name, ApplicationEnvironment expected)
        {
            // Both null and the empty string count as Production.
            Assert.Equal(expected, new EnvironmentProviderFVD(() => name).GetEnvironment());
        }

        [Theory]
        [InlineData("staging")]
        [InlineData("Production")]
        public void EnvironmentProviderFVD_OtherNames_Throw(string name)
        {
            // Matching is exact: a lowercase staging, and even the name Production, are refused
            // with NotSupportedException.
            Assert.Throws<NotSupportedException>(() => new EnvironmentProviderFVD(() => name).GetEnvironment());
        }

        /// <summary>
        /// These triggers reach the main-page purchase form. The trailing comma lets cases append
        /// one more trigger.
        /// </summary>
        private const string MainForm = "UserClickedBannerOnMainPage,PremiumPackPurchaseFormShown,";
        private const string ConversionForm = "UserClickedPremiumConversionFormat,TwoPricesPremiumConversionPackPurchaseFormShown,";

        /// <summary>
        /// Each case fires its triggers in order and expects the events the last one raised, joined
        /// by commas. An empty string means it raised none, for example a repeated click or a
        /// closed window. The last case shows that after the two-prices window is closed, a new
        /// path through help raises its own event.
        /// </summary>
        [Theory]
        [InlineData(MainForm, "PurchaseFormShownOnMainPageBanner")]
        [InlineData("UserClickedHelp,PremiumPackPurchaseFormShown", "PurchaseFormShownOnHelp")]
        [InlineData("UserClickedBannerOnDownload,PremiumPackPurchaseFormShown", "PurchaseFormShownOnDownload")]
        [InlineData("UserSelectLimitedSpeed,PremiumPackPurchaseFormShown", "PurchaseFormShownOnSelectSpeed")]
        [InlineData("UserClickedDownloadButtonOnSelectQualityForm,PremiumPackPurchaseFormShown", "PurchaseFormShownAfterClickOnVideoDurationConstraintView")]
        [InlineData("UserClickedDownloadButtonOnSelectQualityForm,UserClickedDownloadButtonOnSelectQualityForm", "")]
        [InlineData("UserClickedDownloadButtonOnSelectQualityForm,UserClickedCloseOnVideoDurationConstraintPopupWindow", "")]
        [InlineData(ConversionForm, "PurchaseFormShownOnSelectPremiumConversionFormat")]
        [InlineData(MainForm + "UserClickedPayPalOneYearButtonOnTwoPricesWindow", "PayPalOneYearClickedOnTwoPricesWindow")]
        [InlineData(MainForm + "UserClickedCardOneYearButtonOnTwoPricesWindow", "CardOneYearClickedOnTwoPricesWindow")]
        [InlineData(MainForm + "UserClickedPayPalUnlimitedButtonOnTwoPricesWindow", "PayPalUnlimitedClickedOnTwoPricesWindow")]
        [InlineData(MainForm + "UserClickedCardUnlimitedButtonOnTwoPricesWindow", "CardUnlimitedClickedOnTwoPricesWindow")]
        [InlineData(ConversionForm + "UserClickedPayPalOneYearButtonOnTwoPricesWindow", "PayPalOneYearClickedOnTwoPricesWindowFromConvertion")]
        [InlineData(ConversionForm + "UserClickedCardOneYearButtonOnTwoPricesWindow", "CardOneYearClickedOnTwoPricesWindowFromConvertion")]
        [InlineData(ConversionForm + "UserClickedPayPalUnlimitedButtonOnTwoPricesWindow", "PayPalUnlimitedClickedOnTwoPricesWindowFromConvertion")]
        [InlineData(ConversionForm + "UserClickedCardUnlimitedButtonOnTwoPricesWindow", "CardUnlimitedClickedOnTwoPricesWindowFromConvertion")]
        [InlineData(MainForm + "UserClickedCloseOnTwoPricesWindow", "")]
        [InlineData(MainForm + "UserClickedCloseOnTwoPricesWindow,UserClickedHelp,PremiumPackPurchaseFormShown", "PurchaseFormShownOnHelp")]
        public void PremiumPackSaleStateMachine_LastTriggerRaisesItsEvent(string triggers, string expected)
        {
            Assert.Equal(expected, EventsOfLastTrigger(new PremiumPackSaleStateMachine(), triggers));
        }

        [Fact]
        public void PremiumPackSaleStateMachine_TriggerNotPermittedHere_Throws()
        {
            // The purchase-form trigger without a preceding click is not permitted from the start
            // state.
            Assert.Throws<InvalidOperationException>(() => new PremiumPackSaleStateMachine().Fire(PremiumPackSaleStateMachine.Trigger.PremiumPackPurchaseFormShown));
        }

        /// <summary>
        /// The super-sale banner is shown, then comes the click and the form: this is the prefix
        /// the cases extend.
        /// </summary>
        private const string SuperSaleForm = "SuperSaleBannerOnMainWindowShown,UserClickedBannerOnMainPage,PremiumPackPurchaseFormShown,";

        /// <summary>
        /// A second banner show raises nothing, and neither does one after the form. The buy
        /// buttons raise the super-sale events, and after a close a new click and form raise the
        /// form event again.
        /// </summary>
        [Theory]
        [InlineData("SuperSaleBannerOnMainWindowShown", "SuperSaleBannerOnMainWindowShown")]
        [InlineData("SuperSaleBannerOnMainWindowShown,SuperSaleBannerOnMainWindowShown", "")]
        [InlineData(SuperSaleForm, "PurchaseFormShownOnMainPageBanner")]
        [InlineData(SuperSaleForm + "UserClickedPayPalOneYearButtonOnTwoPricesWindow", "PayPalClickedOnSuperSaleWindow")]
        [InlineData(SuperSaleForm + "UserClickedCardOneYearButtonOnTwoPricesWindow", "CardClickedOnSuperSaleWindow")]
        [InlineData(SuperSaleForm + "SuperSaleBannerOnMainWindowShown", "")]
        [InlineData(SuperSaleForm + "UserClickedCloseOnTwoPricesWindow,UserClickedBannerOnMainPage,PremiumPackPurchaseFormShown", "PurchaseFormShownOnMainPageBanner")]
        public void SuperSalePackStateMachine_LastTriggerRaisesItsEvent(string triggers, string expected)
        {
            Assert.Equal(expected, EventsOfLastTrigger(new SuperSalePackStateMachine(), triggers));
        }

        /// <summary>
        /// Fires the comma-separated triggers in turn; returns the events the last one raised.
        /// </summary>
        private static string EventsOfLastTrigger(object machine, string triggers)
        {
            // One list serves every subscription and is emptied before each trigger.
            var raised = new List<string>();
            // Every public event gets a handler that records its name. AddEventHandler throws
            // unless the event's type is EventHandler.
            foreach (var @event in machine.GetType().GetEvents())
            {
                @event.AddEventHandler(machine, new EventHandler((sender, args) => raised.Add(@event.Name)));
            }
            // Fire is looked up by name, and its first parameter's enum type is used to parse each
            // trigger name.
            var fire = machine.GetType().GetMethod("Fire");
            // TrimEnd drops the trailing comma that the prefix constants carry, so Split yields no
            // empty name. For example, MainForm alone becomes three triggers.
            foreach (var trigger in triggers.TrimEnd(',').Split(','))
            {
                // The list is cleared for each trigger, so only the last trigger's events remain
                // at the end.
                raised.Clear();
                fire.Invoke(machine, new[] { Enum.Parse(fire.GetParameters()[0].ParameterType, trigger) });
            }
            // An empty list joins to the empty string, which the cases use for no event.
            return string.Join(",", raised);
        }
    }
}
