/*
 * Holds the view models of the sales windows and popups, which turn the user's clicks into calls
 * of delegates passed in by their creators. Three of them share KeyEntryViewModel: its command
 * hands the typed key to the activation delegate and shows the returned text as Message, raising a
 * change notice. Each pack offer carries its own PayPal and card commands, bound to that one
 * offer. The popups record the user's choice in a flag set before their close delegate runs, so
 * the caller can read it once the window is gone.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using Common.Commands;
using Common.Models;
using Common.ViewModels;
using Monetization.Model;
using Monetization.Services;

namespace Monetization.ViewModels
{
    /// <summary>
    /// A sales window with a key entry: the key is checked by the activation given, which answers
    /// with the text to show.
    /// </summary>
    public abstract class KeyEntryViewModel : ViewModelBase
    {
        /// <summary>
        /// Takes the entered key and returns the text to show; the view model shows whatever comes
        /// back.
        /// </summary>
        private readonly Func<string, string> _activate;
        private string _message;
        private ICommand _activateKeyCommand;

        protected KeyEntryViewModel(Func<string, string> activate)
        {
            _activate = activate;
        }

        /// <summary>
        /// A plain property written by the view; setting it raises no change notice.
        /// </summary>
        public string LicenseKey { get; set; }

        public string Message
        {
            get { return _message; }
            set
            {
                _message = value;
                // The name must match the property's name for the bound text to refresh.
                OnPropertyChanged("Message");
            }
        }

        /// <summary>
        /// Made on first read and kept, so every binding gets the same command. A null key is sent
        /// as an empty string, so the delegate never receives null.
        /// </summary>
        public ICommand ActivateKeyCommand => _activateKeyCommand ?? (_activateKeyCommand = new DelegateCommand(() => Message = _activate(LicenseKey ?? string.Empty)));
    }

    /// <summary>
    /// A product of a sales window, bought by PayPal or by card.
    /// </summary>
    public class PackOfferViewModel
    {
        public PackOfferViewModel(PackOffer offer, Action<PackOffer> payByPayPal, Action<PackOffer> payByCard)
        {
            Offer = offer;
            // Each lambda captures this offer, so the commands pay for this product alone.
            PayPalCommand = new DelegateCommand(() => payByPayPal(offer));
            CardCommand = new DelegateCommand(() => payByCard(offer));
        }

        public PackOffer Offer { get; }
        public string Name => Offer.Name;
        /// <summary>
        /// Two decimals with a dot, whatever the user's culture: a price of 19.95 in EUR shows as
        /// "19.95 EUR", and 5 in USD shows as "5.00 USD".
        /// </summary>
        public string PriceText => Offer.Price.ToString("0.00", CultureInfo.InvariantCulture) + " " + Offer.Currency;
        public ICommand PayPalCommand { get; }
        public ICommand CardCommand { get; }
    }

    public interface IPackStateViewModel
    {
        IEnumerable<PackOfferViewModel> Offers { get; }
    }

    /// <summary>
    /// A pack's sales window: its offers, what it gives, and the key entry.
    /// </summary>
    public class PackStateViewModel : KeyEntryViewModel, IPackStateViewModel
    {
        public PackStateViewModel(string title, IEnumerable<string> features, IEnumerable<PackOfferViewModel> offers, Func<string, string> activate)
            : base(activate)
        {
            Title = title;
            Features = features;
            // Copied once into a list, so a lazy sequence runs a single time and later changes to
            // the source don't show.
            Offers = offers.ToList();
        }

        public IEnumerable<string> Features { get; }
        public IEnumerable<PackOfferViewModel> Offers { get; }
    }

    public interface IExitOfferStateViewModel
    {
        bool IsDeclined { get; }
    }

    /// <summary>
    /// The offer made when the program closes: one product, and the refusal.
    /// </summary>
    public class ExitOfferStateViewModel : KeyEntryViewModel, IExitOfferStateViewModel
    {
        public ExitOfferStateViewModel(string title, PackOfferViewModel offer, Func<string, string> activate, Action close)
            : base(activate)
        {
            Title = title;
            Offer = offer;
            DeclineCommand = new DelegateCommand(() =>
            {
                // Set before close runs, so code reading it after the window closes sees the
                // refusal.
                IsDeclined = true;
                close();
            });
        }

        public PackOfferViewModel Offer { get; }
        public ICommand DeclineCommand { get; }
        public bool IsDeclined { get; private set; }
    }

    public interface IAlreadyHaveKeyViewModel
    {
        string LicenseKey { get; set; }
        ICommand ActivateKeyCommand { get; }
    }

    /// <summary>
    /// The window where a key already bought is entered.
    /// </summary>
    public class AlreadyHaveKeyViewModel : KeyEntryViewModel, IAlreadyHaveKeyViewModel
    {
        public AlreadyHaveKeyViewModel(string title, string prompt, Func<string, string> activate)
            : base(activate)
        {
            Title = title;
            // The prompt is the first message; an activation's answer replaces it.
            Message = prompt;
        }
    }

    /// <summary>
    /// Tells that videos longer than the free limit need the premium pack, or the gift.
    /// </summary>
    public class VideoDurationConstraintPopupViewModel : ViewModelBase
    {
        public VideoDurationConstraintPopupViewModel(Action close, Action getGift)
        {
            BuyPremiumCommand = new DelegateCommand(() =>
            {
                // Set before close. Continue only closes and leaves it false, so false after
                // closing means the premium pack was not chosen.
                IsPremiumChosen = true;
                close();
            });
            GetGiftCommand = new DelegateCommand(() =>
            {
                // The popup closes before the gift flow starts.
                close();
                getGift();
            });
            ContinueCommand = new DelegateCommand(close);
        }

        public bool IsPremiumChosen { get; private set; }
        public ICommand BuyPremiumCommand { get; }
        public ICommand GetGiftCommand { get; }
        public ICommand ContinueCommand { get; }
    }

    public interface IGiftViewModel
    {
        ICommand ObtainCommand { get; }
    }

    /// <summary>
    /// Offers the unlimited-downloads gift.
    /// </summary>
    public class GiftViewModel : ViewModelBase, IGiftViewModel
    {
        public GiftViewModel(IGift gift, Action close)
        {
            ObtainCommand = new DelegateCommand(() =>
            {
                // The gift is obtained before closing, so if Obtain throws, the window stays open.
                gift.Obtain();
                close();
            });
        }

        public ICommand ObtainCommand { get; }
    }

    public enum PaidFunctionalityAttentionPopupStartupLocation
    {
        Screencenter
    }

    public interface IPaidFunctionalityAttentionPopupViewModel
    {
        ICommand ContinueWithLogoCommand { get; }
        ICommand DownloadWithoutLogoCommand { get; }
    }

    /// <summary>
    /// Warns that a converted video will carry the logo: go on with it, or buy its removal.
    /// </summary>
    public class PaidFunctionalityAttentionPopupViewModel : ViewModelBase, IPaidFunctionalityAttentionPopupViewModel
    {
        public PaidFunctionalityAttentionPopupViewModel(IPresenter presenter, IPaidFunctionalityAttentionPopupTextProvider textProvider,
            IPaidFunctionalityAttentionPopupThumbnailProvider thumbnailProvider, IPaidFunctionalityAttentionPopupAnalyticsSender analyticsSender,
            PaidFunctionalityAttentionPopupStartupLocation startupLocation, Action installRemoveBrandingPack)
        {
            TextProvider = textProvider;
            // Read once here, so later changes in the provider don't reach the popup.
            Thumbnail = thumbnailProvider.Thumbnail;
            StartupLocation = startupLocation;
            ContinueWithLogoCommand = new DelegateCommand(() =>
            {
                // Both commands send their event before closing, and the logo-removal pack is
                // installed only after the popup has closed.
                analyticsSender.SendContinueClickEvent();
                presenter.Close();
            });
            DownloadWithoutLogoCommand = new DelegateCommand(() =>
            {
                analyticsSender.SendRemoveBrandingClickEvent();
                presenter.Close();
                installRemoveBrandingPack();
            });
        }

        public IPaidFunctionalityAttentionPopupTextProvider TextProvider { get; }
        public Image Thumbnail { get; }
        public PaidFunctionalityAttentionPopupStartupLocation StartupLocation { get; }
        public ICommand ContinueWithLogoCommand { get; }
        public ICommand DownloadWithoutLogoCommand { get; }
    }
}

namespace Monetization.Services
{
    public interface IPaidFunctionalityAttentionPopupTextProvider
    {
        string Header { get; }
        string Subheader { get; }
        string ActionWithLogoButtonText { get; }
        string ActionWithoutLogoButtonText { get; }
    }

    public interface IPaidFunctionalityAttentionPopupThumbnailProvider
    {
        Image Thumbnail { get; }
    }

    /// <summary>
    /// Events of the attention popup; the view model shown sends only the two click events.
    /// </summary>
    public interface IPaidFunctionalityAttentionPopupAnalyticsSender
    {
        void SendShowPopupEvent();
        void SendClosePopupEvent();
        void SendRemoveBrandingClickEvent();
        void SendContinueClickEvent();
    }
}
