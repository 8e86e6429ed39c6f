/*
 * Tracks the super sale offer from banner display through a banner click to the sale window and
 * its PayPal or card buttons, raising an event at each step. Fire passes triggers to a Stateless
 * machine that stores its state in CurrentState. Closing the window returns to
 * BannerOnMainWindowShown, not Initial, and nothing leads back to Initial. As a result,
 * SuperSaleBannerOnMainWindowShown is raised only on the first banner-shown trigger.
 */
using System;
using Common;
using Stateless;

namespace RalsaBex
{
    public class SuperSalePackStateMachine : ISuperSalePackStateMachine
    {
        public enum State
        {
            Initial,
            BannerOnMainWindowShown,
            BannerOnMainPageClicked,
            SuperSalePackShown
        }

        /// <summary>
        /// Starts as Initial, the enum's default value. Stateless writes it through the
        /// constructor's mutator.
        /// </summary>
        public State CurrentState { get; private set; }

        private readonly StateMachine<State, SuperSalePackStateMachineTrigger> _stateMachine;

        #region Events

        public event EventHandler SuperSaleBannerOnMainWindowShown;
        public event EventHandler PurchaseFormShownOnMainPageBanner;
        public event EventHandler PayPalClickedOnSuperSaleWindow;
        public event EventHandler CardClickedOnSuperSaleWindow;

        protected virtual void OnSuperSaleBannerOnMainWindowShown()
        {
            if (SuperSaleBannerOnMainWindowShown != null)
            {
                SuperSaleBannerOnMainWindowShown(this, EventArgs.Empty);
            }
        }


        protected void OnPurchaseFormShownOnMainPageBanner()
        {
            if (PurchaseFormShownOnMainPageBanner != null)
            {
                PurchaseFormShownOnMainPageBanner(this, EventArgs.Empty);
            }
        }
        protected void OnPayPalClickedOnSuperSalePackWindow()
        {
            if (PayPalClickedOnSuperSaleWindow != null)
            {
                PayPalClickedOnSuperSaleWindow(this, EventArgs.Empty);
            }
        }
        protected void OnCardClickedOnSuperSaleWindow()
        {
            if (CardClickedOnSuperSaleWindow != null)
            {
                CardClickedOnSuperSaleWindow(this, EventArgs.Empty);
            }
        }
        
        #endregion

        public SuperSalePackStateMachine()
        {
            _stateMachine = new StateMachine<State, SuperSalePackStateMachineTrigger>(
                () => CurrentState,
                (state) => CurrentState = state
                );

            // From Initial, only the banner-shown trigger moves on, apart from the two triggers
            // ignored in every state. Any other trigger throws.
            _stateMachine.Configure(State.Initial)
                .Permit(SuperSalePackStateMachineTrigger.SuperSaleBannerOnMainWindowShown, State.BannerOnMainWindowShown);

            // Entering from Initial raises the banner event. Ignore keeps a repeated banner-shown
            // report from throwing or raising it again, and a return via the close trigger raises
            // nothing either.
            _stateMachine.Configure(State.BannerOnMainWindowShown)
                .Ignore(SuperSalePackStateMachineTrigger.SuperSaleBannerOnMainWindowShown)
                .OnEntryFrom(SuperSalePackStateMachineTrigger.SuperSaleBannerOnMainWindowShown, OnSuperSaleBannerOnMainWindowShown)
                .Permit(SuperSalePackStateMachineTrigger.UserClickedBannerOnMainPage, State.BannerOnMainPageClicked);

            // The purchase form trigger is this state's only exit, so the exit action always marks
            // the form opened from the banner. A banner-shown report here is not ignored and
            // throws.
            _stateMachine.Configure(State.BannerOnMainPageClicked)
                .Permit(SuperSalePackStateMachineTrigger.PremiumPackPurchaseFormShown, State.SuperSalePackShown)
                .OnExit(OnPurchaseFormShownOnMainPageBanner);
            
            // Each PayPal or card one-year click re-enters the state and raises its event again.
            // Close goes back to the banner-shown state without raising the banner event.
            _stateMachine.Configure(State.SuperSalePackShown)
                .Ignore(SuperSalePackStateMachineTrigger.SuperSaleBannerOnMainWindowShown)
                .PermitReentry(SuperSalePackStateMachineTrigger.UserClickedPayPalOneYearButtonOnTwoPricesWindow)
                .OnEntryFrom(SuperSalePackStateMachineTrigger.UserClickedPayPalOneYearButtonOnTwoPricesWindow, OnPayPalClickedOnSuperSalePackWindow)
                .PermitReentry(SuperSalePackStateMachineTrigger.UserClickedCardOneYearButtonOnTwoPricesWindow)
                .OnEntryFrom(SuperSalePackStateMachineTrigger.UserClickedCardOneYearButtonOnTwoPricesWindow, OnCardClickedOnSuperSaleWindow)
                .Permit(SuperSalePackStateMachineTrigger.UserClickedCloseOnTwoPricesWindow, State.BannerOnMainWindowShown);

            // The pack's install and display clicks may come in any state and change nothing here.
            foreach (State state in Enum.GetValues(typeof(State)))
            {
                // Configure returns the existing configuration for a state, so these Ignore calls
                // add to the setup above rather than replacing it.
                _stateMachine.Configure(state).Ignore(SuperSalePackStateMachineTrigger.Install).Ignore(SuperSalePackStateMachineTrigger.DisplayClicked);
            }
        }

        /// <summary>
        /// Runs synchronously, so the event handlers run inside this call. A trigger that is
        /// neither permitted nor ignored in the current state throws InvalidOperationException.
        /// </summary>
        public void Fire(SuperSalePackStateMachineTrigger trigger)
        {
            _stateMachine.Fire(trigger);
        }
    }
}
