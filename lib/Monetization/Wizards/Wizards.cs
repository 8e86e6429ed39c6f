using System;

namespace Monetization.Wizards.Downloader
{
    /// <summary>
    /// Where a premium offer was opened from.
    /// </summary>
    public enum FvdPremiumPackPurchaseFormSource
    {
        Popup,
        PremiumPackBannerInMainWindow,
        VideoDurationConstraint
    }

    /// <summary>
    /// Sells a pack: shows its purchase form and tells when the form is done with.
    /// </summary>
    public interface IPremiumPackSellingWizard
    {
        void Start();

        /// <summary>
        /// Shows the form and waits until it closes.
        /// </summary>
        void StartWithBarrier();

        event Action Completed;
    }

    public interface IPremiumPackSellingWizardFactory
    {
        IPremiumPackSellingWizard CreateInstance(FvdPremiumPackPurchaseFormSource source);
    }
}

namespace Monetization.Wizards.ExitOffer
{
    /// <summary>
    /// Offers a pack when the program closes.
    /// </summary>
    public interface IPackThroughExitOfferSellingWizard
    {
        void Start();
        event Action Completed;
        event Action OfferDeclined;
    }
}

namespace Monetization.Wizards
{
    /// <summary>
    /// Takes the key of a pack the user already bought.
    /// </summary>
    public interface IAlreadyHaveKeyWizard
    {
        void Start();
    }
}
