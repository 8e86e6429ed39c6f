using System;
using System.Collections.Generic;
using System.Linq;
using Common.Tools.License;

namespace Monetization.Packs
{
    public interface IPackRegistry
    {
        void AddPack(object pack);
        T GetPack<T>() where T : class;
    }

    /// <summary>
    /// The program's packs, found by their type.
    /// </summary>
    public class PackRegistry : IPackRegistry
    {
        private readonly List<object> _packs = new List<object>();

        public void AddPack(object pack)
        {
            _packs.Add(pack);
        }

        /// <summary>
        /// Null when no pack of that type was added.
        /// </summary>
        public T GetPack<T>() where T : class => _packs.OfType<T>().FirstOrDefault();
    }

    /// <summary>
    /// A pack's key.
    /// </summary>
    public class License
    {
        public License(string key)
        {
            Key = key;
        }

        public string Key { get; }
    }

    /// <summary>
    /// The premium pack: activated by a key that passes the licence check; the activation is kept
    /// in its storage.
    /// </summary>
    public class PremiumPack
    {
        private readonly LicenseStorage _storage;
        private readonly ILicenseChecker _licenseChecker;
        private License _license;

        public PremiumPack(LicenseStorage storage, ILicenseChecker licenseChecker)
        {
            _storage = storage;
            _licenseChecker = licenseChecker;
        }

        public event Action<PremiumPack> Activated;

        public bool IsActivated => _storage.Activated;

        public License GetLicense() => _license;

        /// <summary>
        /// The key's check; when it passes, the pack is activated with it.
        /// </summary>
        public RalsaBex.KeyValidationResult Activate(string key)
        {
            var result = _licenseChecker.CheckKey(key);
            if (result.IsKeyValid)
            {
                _license = new License(key);
                _storage.Activated = true;
                Activated?.Invoke(this);
            }
            return result;
        }
    }
}
