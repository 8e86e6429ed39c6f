using System.Collections.Generic;
using System.Linq;
using Common.Tools.License;

namespace VideoDownloader.Model.Services
{
    /// <summary>
    /// Puts the program's mark on the videos of the free build, as long as no licence of its
    /// managers is valid; Disabled marks nothing. Enabled starts a builder.
    /// </summary>
    public class WatermarkService
    {
        public static readonly WatermarkService Disabled = new WatermarkService(null, new List<ILicenseManager>());

        private readonly IWatermarkFactory _watermarkFactory;
        private readonly List<ILicenseManager> _licenseManagers;

        private WatermarkService(IWatermarkFactory watermarkFactory, List<ILicenseManager> licenseManagers)
        {
            _watermarkFactory = watermarkFactory;
            _licenseManagers = licenseManagers;
        }

        public static Builder Enabled => new Builder();

        public bool IsEnabled => _watermarkFactory != null && !_licenseManagers.Any(manager => manager.EnsureLicenseIsValid());

        /// <summary>
        /// The picture file of the mark.
        /// </summary>
        public string GetWatermarkFile() => _watermarkFactory.CreateWatermark();

        public class Builder
        {
            private readonly List<ILicenseManager> _licenseManagers = new List<ILicenseManager>();
            private IWatermarkFactory _watermarkFactory;

            public Builder WithWatermarkFactory(IWatermarkFactory watermarkFactory)
            {
                _watermarkFactory = watermarkFactory;
                return this;
            }

            public Builder WithLicenseManager(ILicenseManager licenseManager)
            {
                _licenseManagers.Add(licenseManager);
                return this;
            }

            public WatermarkService Please() => new WatermarkService(_watermarkFactory, _licenseManagers);
        }
    }
}
