using System;
using Common.Tools;

namespace Common.Models.Packs
{
    /// <summary>
    /// A paid pack: its site, and its installation (purchase form, key entry) from a source.
    /// </summary>
    public interface IPack
    {
        Uri PackSiteUri { get; }
        void Install(string eventSource, object owner = null);
        event EventHandler InstallComplete;
        event Action InstallFailed;
    }

    public interface IPackFactory
    {
        IPack CreatePack();
    }

    public class PackFactory : IPackFactory
    {
        private readonly Func<IPack> _createPack;

        public PackFactory(Func<IPack> createPack)
        {
            _createPack = createPack;
        }

        public IPack CreatePack() => _createPack();
    }

    public static class PackExtensions
    {
        /// <summary>
        /// When the pack's installation fails, its site opens instead.
        /// </summary>
        public static IPack WithInstallFailedUrlOpenerHandler(this IPack pack, IUrlOpener urlOpener)
        {
            pack.InstallFailed += () => urlOpener.Open(pack.PackSiteUri);
            return pack;
        }
    }
}
