/*
 * Options loads user settings from a current-user registry key when it is constructed and saves
 * them through WriteToRegistry, which the finalizer also calls. The constructor first makes sure a
 * GUID value is stored, then ReadFromRegistry fills the properties. License keys and the
 * activation flag pass through DataProtection on the way in and out; counters, environment name
 * and the gift flag are stored as plain values. PremiumPackActivated is the only property that
 * raises PropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Common;
using Common.Models;
using Common.Tools;
using Microsoft.Win32;
using NLog;

namespace RalsaBex.Models
{
    public class Options : IOptions, IFvdSuperSalePackOptions, INotifyPropertyChanged
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Static, so all instances share it and each constructor replaces it; reads and writes go
        /// through the key created by the most recently built Options.
        /// </summary>
        private static Regedit _regedit;

        /// <summary>
        /// Registry value names; PremiumPackActivatedString is also the property name sent with
        /// PropertyChanged.
        /// </summary>
        private const string PremiumPackAlreadyShownTimesString = "PremiumPackAlreadyShownTimes";
        private const string SuperSalePackAlreadyShownTimesString = "SuperSalePackAlreadyShownTimes";
        private const string LicenseKeyString = "LicenseKey";
        private const string CultureString = "Culture";
        private const string PremiumPackActivatedString = "PremiumPackActivated";
        private const string SuperSalePackLicenseKeyString = "SuperSalePackLicenseKey";
        private const string EnvironmentNameString = "EnvironmentName";
        private const string DownloadsGiftObtainedString = "DownloadsGiftObtained";

        /// <summary>
        /// Culture used when no Culture value is stored or the stored name cannot be turned into a
        /// CultureInfo.
        /// </summary>
        private const string EnUsString = "en-US";

        private bool _premiumPackActivated;

        public string LicenseKey { get; set; }
        public string EnvironmentName { get; set; }
        public bool DownloadsGiftObtained { get; set; }
        public ILicenseChecker PremiumPackLicenseChecker { get; private set; }
        public int PremiumPackAlreadyShownTimes { get; set; }
        public int SuperSalePackAlreadyShownTimes { get; set; }
        public string SuperSalePackLicenseKey { get; set; }
        /// <summary>
        /// ReadFromRegistry does not set this; it is only written out, and only when it differs
        /// from CultureInfo.Name.
        /// </summary>
        public string UserCulture { get; set; }
        public CultureInfo CultureInfo { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public static Options Instance { get; set; }

        public Options()
        {
            // Wrapped so a logging failure cannot stop construction.
            try
            {
                _logger.Info("OSVersion " + Environment.OSVersion + " OSVersion");
            }
            catch (Exception) { }
            _regedit = new Regedit(ConstantPaths.WorkDownloaderRegistryKey, RegistryHive.CurrentUser);
            try
            {
                _logger.Info("Reading registry started");
                _regedit.Open(false);
                // A fresh GUID is the default, so on first run a new one is generated and then
                // stored below; later runs rewrite the stored value unchanged.
                string guid = _regedit.GetValue("GUID", Guid.NewGuid().ToString());
                _regedit.Close();
                _regedit.Open(true);
                _regedit.SetValue("GUID", guid);
                _regedit.Close();
                _logger.Info("UserGUID " + guid + " UserGUID");
                _logger.Info("Reading registry ended");
            }
            catch (Exception ex)
            {
                // Only logged; construction goes on to ReadFromRegistry, which has no try block,
                // so an exception there leaves the constructor.
                _logger.Warn("Exception occured when working with registry " + ex);
            }
            ReadFromRegistry();
        }

        /// <summary>
        /// Saves settings when the garbage collector finalizes the object, on the finalizer thread
        /// at a time the collector picks.
        /// </summary>
        ~Options()
        {
            WriteToRegistry();
        }

        public bool PremiumPackActivated
        {
            get { return _premiumPackActivated; }
            set
            {
                // Raises PropertyChanged on every assignment, even when the value is the same.
                _premiumPackActivated = value;
                OnPropertyChanged(PremiumPackActivatedString);
            }
        }

        public void WriteToRegistry()
        {
            try
            {
                _logger.Info("Writing registry started");
                _regedit.Open(true);

                _regedit.SetValue(PremiumPackAlreadyShownTimesString, PremiumPackAlreadyShownTimes);
                _regedit.SetValue(SuperSalePackAlreadyShownTimesString, SuperSalePackAlreadyShownTimes);

                // Blank keys are skipped, so a key already in the registry is left in place rather
                // than cleared.
                if (!string.IsNullOrWhiteSpace(LicenseKey))
                {
                    _regedit.SetValue(LicenseKeyString, DataProtection.EncodeString(LicenseKey));
                }
                if (!string.IsNullOrWhiteSpace(SuperSalePackLicenseKey))
                {
                    _regedit.SetValue(SuperSalePackLicenseKeyString, DataProtection.EncodeString(SuperSalePackLicenseKey));
                }
                // For example, with CultureInfo "en-US" and UserCulture "de-DE", "de-DE" is stored
                // and the next construction builds CultureInfo from it.
                if (!string.IsNullOrWhiteSpace(UserCulture) && CultureInfo.Name != UserCulture)
                {
                    _regedit.SetValue(CultureString, UserCulture);
                }
                // Stored as the encoded text "True" or "False", which GetPremiumPackActivatedKey
                // decodes and parses.
                _regedit.SetValue(PremiumPackActivatedString, DataProtection.EncodeString(PremiumPackActivated.ToString()));
                _regedit.SetValue(DownloadsGiftObtainedString, DownloadsGiftObtained);
                if (!string.IsNullOrWhiteSpace(EnvironmentName))
                {
                    _regedit.SetValue(EnvironmentNameString, EnvironmentName);
                }
                _regedit.Close();
                _logger.Info("Writing registry ended");
            }
            catch (Exception ex)
            {
                // Failures are swallowed after logging, so callers are not told the save failed.
                _logger.Warn("Exception occured when writing to registry: " + ex);
            }
        }

        private void ReadFromRegistry()
        {
            _logger.Info("Reading registry started");
            _regedit.Open(false);
            // A missing value gives an empty string, which is then decoded.
            LicenseKey = DataProtection.DecodeString(_regedit.GetValue(LicenseKeyString, string.Empty), false);
            SuperSalePackLicenseKey = DataProtection.DecodeString(_regedit.GetValue(SuperSalePackLicenseKeyString, string.Empty), false);
            PremiumPackActivated = GetPremiumPackActivatedKey();
            // Missing counters read as 0, a missing gift flag as false, and a missing environment
            // name as empty.
            PremiumPackAlreadyShownTimes = _regedit.GetValue(PremiumPackAlreadyShownTimesString, 0);
            SuperSalePackAlreadyShownTimes = _regedit.GetValue(SuperSalePackAlreadyShownTimesString, 0);
            EnvironmentName = _regedit.GetValue(EnvironmentNameString, string.Empty);
            DownloadsGiftObtained = _regedit.GetValue(DownloadsGiftObtainedString, false);
            try
            {
                CultureInfo = new CultureInfo(_regedit.GetValue(CultureString, EnUsString));
            }
            catch (Exception)
            {
                CultureInfo = new CultureInfo(EnUsString);
            }
            _regedit.Close();
            _logger.Info("Reading registry ended");
        }

        private bool GetPremiumPackActivatedKey()
        {
            // The default is the encoded "false", so a missing value decodes and parses to false;
            // any text Boolean.Parse rejects throws out through ReadFromRegistry.
            string tryDecode = DataProtection.EncodeString("false");
            return Boolean.Parse(DataProtection.DecodeString(_regedit.GetValue(PremiumPackActivatedString, tryDecode), false));
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying to a local keeps the null check and the call on the same delegate, even if
            // the last subscriber detaches between them.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
