/*
 * Exposes a selling wizard for each paid pack, a wizard for users who already have a key, and
 * methods that show the matching offers. ShowPremiumConversionOffer receives the premium format
 * together with an Action, and ShowKingLevelOffer receives an Action named completed. When either
 * callback runs is up to the implementing class.
 */
using Monetization.Wizards;
using Monetization.Wizards.Downloader;
using Monetization.Wizards.ExitOffer;

namespace VideoDownloader.Models
{
    public interface IMainModel
    {
        IPremiumPackSellingWizard PremiumPackSellingWizard { get; }
        IPremiumPackSellingWizard RemoveBrandingPackSellingWizard { get; }
        IPremiumPackSellingWizard PremiumConversionPackSellingWizard { get; }
        IPackThroughExitOfferSellingWizard PremiumPackThroughKingLevelSellingWizard { get; }
        IAlreadyHaveKeyWizard AlreadyHaveKeyWizard { get; }



        void ShowPremiumOffer();
        void ShowRemoveBrandingOffer();
        void ShowPremiumConversionOffer(string premiumFormat, System.Action restoreUnpremiumValue);
    
        void ShowKingLevelOffer(System.Action completed);
        
        void ShowAlreadyHaveKeyView();

    }
}
