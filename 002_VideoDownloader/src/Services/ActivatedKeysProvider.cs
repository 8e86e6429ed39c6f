/*
 * Gathers the license keys of the two packs into one sequence, which the monetization code reads
 * through IActivatedKeysProvider.
 */
using System.Collections.Generic;
using Common.Tools.License;
using Monetization.Services;

namespace VideoDownloader.Services
{
    public class ActivatedKeysProvider : IActivatedKeysProvider
    {
        private readonly ILicenseManager _premiumPackLicenseManager;
        private readonly ILicenseManager _superSalePackLicenseManager;

        public ActivatedKeysProvider(ILicenseManager premiumPackLicenseManager, 
            ILicenseManager superSalePackLicenseManager)
        {
            _premiumPackLicenseManager = premiumPackLicenseManager;
            _superSalePackLicenseManager = superSalePackLicenseManager;
        }

        /// <summary>
        /// Reads each Key at call time, premium pack first and super-sale pack second, so the array
        /// always has two entries.
        /// </summary>
        public IEnumerable<string> GetActivatedKeys() => new[] {_premiumPackLicenseManager.Key,  _superSalePackLicenseManager.Key};
    }
}
