/*
 * Declares the settings contract: culture, license keys, environment name, activation and gift
 * flags, a license checker, and WriteToRegistry for saving them.
 */
using System.Globalization;
using Common.Models;
using Common.Tools;

namespace RalsaBex
{
    public interface IOptions : IFvdSuperSalePackOptions
    {
        CultureInfo CultureInfo { get; set; }
        string LicenseKey { get; set; }
        string EnvironmentName { get; set; }
        bool PremiumPackActivated { get; set; }
        bool DownloadsGiftObtained { get; set; }
        string SuperSalePackLicenseKey { get; set; }
        ILicenseChecker PremiumPackLicenseChecker { get; }
        void WriteToRegistry();
    }
}
