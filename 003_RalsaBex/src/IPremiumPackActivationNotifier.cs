/*
 * Declares two contracts. One raises an event on premium pack activation. The other is a sale
 * state machine driven by Fire with Trigger values, exposing events for purchase forms shown on
 * four screens and for PayPal or card clicks.
 */
using System;
using Common;

namespace RalsaBex
{
    public interface IPremiumPackActivationNotifier
    {
        event EventHandler PremiumPackActivated;
    }

    public interface IPremiumPackSaleStateMachine
    {
        void Fire(PremiumPackSaleStateMachine.Trigger trigger);

        event EventHandler PurchaseFormShownOnMainPageBanner;
        event EventHandler PurchaseFormShownOnHelp;
        event EventHandler PurchaseFormShownOnDownload;
        event EventHandler PurchaseFormShownOnSelectSpeed;

        event EventHandler PayPalOneYearClickedOnTwoPricesWindow;
        event EventHandler CardOneYearClickedOnTwoPricesWindow;
        event EventHandler PayPalUnlimitedClickedOnTwoPricesWindow;
        event EventHandler CardUnlimitedClickedOnTwoPricesWindow;
    }
}
