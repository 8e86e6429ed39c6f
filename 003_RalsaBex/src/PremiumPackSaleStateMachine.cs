/*
 * Tracks one path from a sales entry point to a two-price purchase window and the payment buttons
 * clicked there, raising one event per step. The entry points are the main page banner, the
 * download banner, the limited speed choice, help, the premium conversion format and the video
 * duration popup. Callers report each UI action through Fire, and the Stateless machine keeps its
 * state in CurrentState. Entry-point events are raised on exit from the waiting state when the
 * purchase form is shown, so each one names where the form was opened from. Button events are
 * raised on re-entry into the window state, and a trigger not permitted in the current state makes
 * Stateless throw.
 */
using Stateless;
using System;

namespace RalsaBex
{
    public class PremiumPackSaleStateMachine : IPremiumPackSaleStateMachine
    {
        /// <summary>
        /// Initial is the resting state. Each clicked or popup state waits for its purchase form,
        /// and the two "Shown" states are the open purchase windows.
        /// </summary>
        public enum State
        {
            Initial, 
            BannerOnMainPageClicked, 
            HelpClicked, 
            BannerOnDownloadClicked,
            BannerOnSelectSpeedClicked,
            TwoPricesPremiumPackShown,
            PremiumConversionFormatClicked,
            TwoPricesPremiumConversionPackShown,
            VideoDurationConstraintPopupShown
        }
        
        public enum Trigger
        {
            /// <summary>
            /// Entry-point triggers are accepted only in Initial.
            /// </summary>
            UserClickedBannerOnMainPage,
            UserClickedHelp,
            UserClickedBannerOnDownload,
            UserClickedPremiumConversionFormat,
            UserSelectLimitedSpeed,
            /// <summary>
            /// Accepted only in the four banner and help states and in the popup state. The
            /// conversion path needs the next trigger instead.
            /// </summary>
            PremiumPackPurchaseFormShown,
            TwoPricesPremiumConversionPackPurchaseFormShown,
            /// <summary>
            /// The four payment triggers are accepted only in the two purchase window states, each
            /// one as a re-entry.
            /// </summary>
            UserClickedPayPalOneYearButtonOnTwoPricesWindow,
            UserClickedCardOneYearButtonOnTwoPricesWindow,
            UserClickedPayPalUnlimitedButtonOnTwoPricesWindow,
            UserClickedCardUnlimitedButtonOnTwoPricesWindow,
            /// <summary>
            /// Closing either purchase window returns to Initial.
            /// </summary>
            UserClickedCloseOnTwoPricesWindow,
            /// <summary>
            /// Accepted in Initial, and again in the popup state, where it re-enters without
            /// raising any event.
            /// </summary>
            UserClickedDownloadButtonOnSelectQualityForm,
            UserClickedCloseOnVideoDurationConstraintPopupWindow
        }

        #region Events

        /// <summary>
        /// Purchase form events name the entry point the form was opened from. The FromConvertion
        /// button events belong to the conversion-pack window and the others to the plain window.
        /// </summary>
        public event EventHandler PurchaseFormShownOnMainPageBanner;
        public event EventHandler PurchaseFormShownOnHelp;
        public event EventHandler PurchaseFormShownOnDownload;
        public event EventHandler PurchaseFormShownOnSelectSpeed;
        public event EventHandler PayPalOneYearClickedOnTwoPricesWindow;
        public event EventHandler CardOneYearClickedOnTwoPricesWindow;
        public event EventHandler PayPalUnlimitedClickedOnTwoPricesWindow;
        public event EventHandler CardUnlimitedClickedOnTwoPricesWindow;
        public event EventHandler PurchaseFormShownAfterClickOnVideoDurationConstraintView;
        public event EventHandler PurchaseFormShownOnSelectPremiumConversionFormat;
        public event EventHandler PayPalOneYearClickedOnTwoPricesWindowFromConvertion;
        public event EventHandler CardOneYearClickedOnTwoPricesWindowFromConvertion;
        public event EventHandler PayPalUnlimitedClickedOnTwoPricesWindowFromConvertion;
        public event EventHandler CardUnlimitedClickedOnTwoPricesWindowFromConvertion;

        /// <summary>
        /// Each On method here raises its event with this machine as sender and empty args, and
        /// does nothing when the event has no subscribers.
        /// </summary>
        protected void OnPurchaseFormShownOnMainPageBanner()
        {
            if (PurchaseFormShownOnMainPageBanner != null)
            {
                PurchaseFormShownOnMainPageBanner(this, EventArgs.Empty);
            }
        }
        protected void OnPurchaseFormShownOnHelp()
        {
            if (PurchaseFormShownOnHelp != null)
            {
                PurchaseFormShownOnHelp(this, EventArgs.Empty);
            }
        }
        protected void OnPurchaseFormShownOnDownload()
        {
            if (PurchaseFormShownOnDownload != null)
            {
                PurchaseFormShownOnDownload(this, EventArgs.Empty);
            }
        }
        protected void OnPurchaseFormShownOnSelectSpeed()
        {
            if (PurchaseFormShownOnSelectSpeed != null)
            {
                PurchaseFormShownOnSelectSpeed(this, EventArgs.Empty);
            }
        }
        protected void OnPayPalOneYearClickedOnTwoPricesWindow()
        {
            if (PayPalOneYearClickedOnTwoPricesWindow != null)
            {
                PayPalOneYearClickedOnTwoPricesWindow(this, EventArgs.Empty);
            }
        }
        protected void OnCardOneYearClickedOnTwoPricesWindow()
        {
            if (CardOneYearClickedOnTwoPricesWindow != null)
            {
                CardOneYearClickedOnTwoPricesWindow(this, EventArgs.Empty);
            }
        }

        protected void OnPayPalUnlimitedClickedOnTwoPricesWindow()
        {
            if (PayPalUnlimitedClickedOnTwoPricesWindow != null)
            {
                PayPalUnlimitedClickedOnTwoPricesWindow(this, EventArgs.Empty);
            }
        }
        protected void OnCardUnlimitedClickedOnTwoPricesWindow()
        {
            if (CardUnlimitedClickedOnTwoPricesWindow != null)
            {
                CardUnlimitedClickedOnTwoPricesWindow(this, EventArgs.Empty);
            }
        }

        protected void OnPurchaseFormShownOnSelectPremiumConversionFormat()
        {
            if (PurchaseFormShownOnSelectPremiumConversionFormat != null)
            {
                PurchaseFormShownOnSelectPremiumConversionFormat(this, EventArgs.Empty);
            }
        }

        protected void OnPurchaseFormShownAfterClickOnVideoDurationConstraintView()
        {
            if (PurchaseFormShownAfterClickOnVideoDurationConstraintView!= null)
            {
                PurchaseFormShownAfterClickOnVideoDurationConstraintView(this, EventArgs.Empty);
            }
        }

        protected void OnPayPalOneYearClickedOnTwoPricesWindowFromConvertion()
        {
            if (PayPalOneYearClickedOnTwoPricesWindowFromConvertion != null)
            {
                PayPalOneYearClickedOnTwoPricesWindowFromConvertion(this, EventArgs.Empty);
            }
        }
        protected void OnCardOneYearClickedOnTwoPricesWindowFromConvertion()
        {
            if (CardOneYearClickedOnTwoPricesWindowFromConvertion != null)
            {
                CardOneYearClickedOnTwoPricesWindowFromConvertion(this, EventArgs.Empty);
            }
        }

        protected void OnPayPalUnlimitedClickedOnTwoPricesWindowFromConvertion()
        {
            if (PayPalUnlimitedClickedOnTwoPricesWindowFromConvertion != null)
            {
                PayPalUnlimitedClickedOnTwoPricesWindowFromConvertion(this, EventArgs.Empty);
            }
        }
        protected void OnCardUnlimitedClickedOnTwoPricesWindowFromConvertion()
        {
            if (CardUnlimitedClickedOnTwoPricesWindowFromConvertion != null)
            {
                CardUnlimitedClickedOnTwoPricesWindowFromConvertion(this, EventArgs.Empty);
            }
        }
        #endregion

        /// <summary>
        /// Starts as Initial, the enum's default value. Stateless reads and writes it through the
        /// delegates given in the constructor.
        /// </summary>
        public State CurrentState { get; private set; }

        private readonly StateMachine<State, Trigger> _stateMachine;

        #region Constructor

        public PremiumPackSaleStateMachine()
        {
            // With these accessor and mutator delegates, Stateless keeps no state of its own, so
            // CurrentState is the single source of the current state.
            _stateMachine = new StateMachine<State, Trigger>(
                () => CurrentState,
                (state) => CurrentState = state
                );

            // From Initial, each entry-point trigger moves to its own waiting state. Payment,
            // close or purchase form triggers here would throw.
            _stateMachine.Configure(State.Initial)
                .Permit(Trigger.UserClickedBannerOnMainPage, State.BannerOnMainPageClicked)
                .Permit(Trigger.UserClickedBannerOnDownload, State.BannerOnDownloadClicked)
                .Permit(Trigger.UserSelectLimitedSpeed, State.BannerOnSelectSpeedClicked)
                .Permit(Trigger.UserClickedHelp, State.HelpClicked)
                .Permit(Trigger.UserClickedPremiumConversionFormat, State.PremiumConversionFormatClicked)
                .Permit(Trigger.UserClickedDownloadButtonOnSelectQualityForm, State.VideoDurationConstraintPopupShown);

            // This state's only exit is the purchase form trigger, so the exit action always marks
            // that transition. For example, UserClickedBannerOnMainPage followed by
            // PremiumPackPurchaseFormShown raises PurchaseFormShownOnMainPageBanner and ends in
            // TwoPricesPremiumPackShown.
            _stateMachine.Configure(State.BannerOnMainPageClicked)
                .Permit(Trigger.PremiumPackPurchaseFormShown, State.TwoPricesPremiumPackShown)
                .OnExit(OnPurchaseFormShownOnMainPageBanner);
            
            // Same pattern as the main page banner, raising the download event instead.
            _stateMachine.Configure(State.BannerOnDownloadClicked)
                .Permit(Trigger.PremiumPackPurchaseFormShown, State.TwoPricesPremiumPackShown)
                .OnExit(OnPurchaseFormShownOnDownload);

            // Same pattern, for the limited speed choice.
            _stateMachine.Configure(State.BannerOnSelectSpeedClicked)
                .Permit(Trigger.PremiumPackPurchaseFormShown, State.TwoPricesPremiumPackShown)
                .OnExit(OnPurchaseFormShownOnSelectSpeed);

            // Same pattern, for help. The popup state configured next also leads to this same
            // window.
            _stateMachine.Configure(State.HelpClicked)
                .Permit(Trigger.PremiumPackPurchaseFormShown, State.TwoPricesPremiumPackShown)
                .OnExit(OnPurchaseFormShownOnHelp);          

            // Re-entry exits and enters the state again, and closing the popup exits it too; only
            // the exit to the purchase form raises the "shown" event.
            _stateMachine.Configure(State.VideoDurationConstraintPopupShown)
                .PermitReentry(Trigger.UserClickedDownloadButtonOnSelectQualityForm)
                .Permit(Trigger.PremiumPackPurchaseFormShown, State.TwoPricesPremiumPackShown)
                .Permit(Trigger.UserClickedCloseOnVideoDurationConstraintPopupWindow, State.Initial)
                .OnExit(transition => { if (transition.Trigger == Trigger.PremiumPackPurchaseFormShown) OnPurchaseFormShownAfterClickOnVideoDurationConstraintView(); });
          

            // The conversion path has its own purchase form trigger. PremiumPackPurchaseFormShown
            // is rejected here and throws.
            _stateMachine.Configure(State.PremiumConversionFormatClicked)
                .Permit(Trigger.TwoPricesPremiumConversionPackPurchaseFormShown, State.TwoPricesPremiumConversionPackShown)
                .OnExit(OnPurchaseFormShownOnSelectPremiumConversionFormat);

            // Each payment button re-enters the window: Stateless runs the exit and then the entry
            // actions, and OnEntryFrom picks the event by trigger. For example, a card unlimited
            // click raises CardUnlimitedClickedOnTwoPricesWindowFromConvertion. Repeated clicks
            // raise the event each time, and close returns to Initial, ready for a new path.
            _stateMachine.Configure(State.TwoPricesPremiumConversionPackShown)
                .PermitReentry(Trigger.UserClickedPayPalOneYearButtonOnTwoPricesWindow)
                .OnEntryFrom(Trigger.UserClickedPayPalOneYearButtonOnTwoPricesWindow, OnPayPalOneYearClickedOnTwoPricesWindowFromConvertion)
                .PermitReentry(Trigger.UserClickedCardOneYearButtonOnTwoPricesWindow)
                .OnEntryFrom(Trigger.UserClickedCardOneYearButtonOnTwoPricesWindow, OnCardOneYearClickedOnTwoPricesWindowFromConvertion)
                .PermitReentry(Trigger.UserClickedPayPalUnlimitedButtonOnTwoPricesWindow)
                .OnEntryFrom(Trigger.UserClickedPayPalUnlimitedButtonOnTwoPricesWindow, OnPayPalUnlimitedClickedOnTwoPricesWindowFromConvertion)
                .PermitReentry(Trigger.UserClickedCardUnlimitedButtonOnTwoPricesWindow)
                .OnEntryFrom(Trigger.UserClickedCardUnlimitedButtonOnTwoPricesWindow, OnCardUnlimitedClickedOnTwoPricesWindowFromConvertion)
                .Permit(Trigger.UserClickedCloseOnTwoPricesWindow, State.Initial);
            
            // Configured like the conversion window but raising the plain button events. The
            // banner, help, limited speed and popup paths all end in this state.
            _stateMachine.Configure(State.TwoPricesPremiumPackShown)
                .PermitReentry(Trigger.UserClickedPayPalOneYearButtonOnTwoPricesWindow)
                .OnEntryFrom(Trigger.UserClickedPayPalOneYearButtonOnTwoPricesWindow, OnPayPalOneYearClickedOnTwoPricesWindow)
                .PermitReentry(Trigger.UserClickedCardOneYearButtonOnTwoPricesWindow)
                .OnEntryFrom(Trigger.UserClickedCardOneYearButtonOnTwoPricesWindow, OnCardOneYearClickedOnTwoPricesWindow)
                .PermitReentry(Trigger.UserClickedPayPalUnlimitedButtonOnTwoPricesWindow)
                .OnEntryFrom(Trigger.UserClickedPayPalUnlimitedButtonOnTwoPricesWindow, OnPayPalUnlimitedClickedOnTwoPricesWindow)
                .PermitReentry(Trigger.UserClickedCardUnlimitedButtonOnTwoPricesWindow)
                .OnEntryFrom(Trigger.UserClickedCardUnlimitedButtonOnTwoPricesWindow, OnCardUnlimitedClickedOnTwoPricesWindow)
                .Permit(Trigger.UserClickedCloseOnTwoPricesWindow, State.Initial);
        }
        
        #endregion

        /// <summary>
        /// Runs synchronously, so the event handlers run inside this call. If the trigger is not
        /// permitted, Stateless throws InvalidOperationException and CurrentState stays as it was.
        /// </summary>
        public void Fire(Trigger trigger)
        {
            _stateMachine.Fire(trigger);
        }
    }
}
