using System;
using System.Collections.Generic;
using Common.Features;

namespace Monetization.Services.Giraffe
{
    /// <summary>
    /// The "Giraffe" discount offer of the premium pack, for the countries whose users rarely pay
    /// the full price: those outside the countries the full price is made for.
    /// </summary>
    public class FvdGiraffeFeature : IBusinessFeature
    {
        private static readonly HashSet<string> FullPriceCountries = new HashSet<string>
        {
            "US", "CA", "GB", "IE", "AU", "NZ", "DE", "AT", "CH", "FR", "BE", "NL", "LU", "DK", "SE", "NO", "FI", "IS", "JP"
        };

        private readonly string _country;

        public FvdGiraffeFeature(string country)
        {
            _country = country;
        }

        public bool IsApplicable() => !string.IsNullOrEmpty(_country) && !FullPriceCountries.Contains(_country);
    }

    /// <summary>
    /// Whether the Giraffe offer shows, asked each time.
    /// </summary>
    public class FvdGiraffeDisplayCondition : IBusinessFeature
    {
        private readonly Func<bool> _condition;

        public FvdGiraffeDisplayCondition(Func<bool> condition)
        {
            _condition = condition;
        }

        public bool IsApplicable() => _condition();
    }
}
