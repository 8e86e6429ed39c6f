/*
 * Creates the sale state machine for the premium and remove-branding packs and subscribes
 * analytics handlers to its events, choosing event types by the three-prices experiment variant.
 * The variant is read once, when Create runs, so a machine keeps the handlers of the variant it
 * was built under. Under Prices_three, form shows are reported as subscription offers and clicks
 * as one-month, six-month or unlimited choices. Under any other variant, shows are paid offers and
 * clicks are one-year or unlimited choices on the two-prices windows. Every handler ignores its
 * sender and arguments and sends a new event object to the shared analytics each time its event is
 * raised.
 */
using Analytics;
using Analytics.Events.FVD;
using RalsaBex;
using RalsaBex.Tools.Experiment.SubscriptionThreePrices;
using Toggling.Experiments;

namespace VideoDownloader.Services
{
    public class PremiumPackSaleStateMachineCreator
    {
        #region Fields

        /// <summary>
        /// Receives the event from every handler; each lambda captures it, so it stays reachable
        /// for as long as the machine does.
        /// </summary>
        private readonly IAnalytics _analytics;
        /// <summary>
        /// Its Variant decides which handler set a new state machine gets.
        /// </summary>
        private readonly IExperiment<SubscriptionThreePricesExperimentVariants> _subscriptionThreePricesExperiment;

        #endregion



        #region Ctor

        /// <summary>
        /// Both dependencies are used only by Create, through the handlers it subscribes.
        /// </summary>
        public PremiumPackSaleStateMachineCreator(IAnalytics analytics, IExperiment<SubscriptionThreePricesExperimentVariants> subscriptionThreePricesExperiment)
        {
            _analytics = analytics;
            _subscriptionThreePricesExperiment = subscriptionThreePricesExperiment;
        }

        #endregion


        #region Create

        /// <summary>
        /// Each call returns a new machine with its own subscriptions; nothing is cached, so two
        /// calls give two machines that both report to the same analytics.
        /// </summary>
        public IPremiumPackSaleStateMachine Create()
        {
            // Built with the parameterless constructor; all reporting comes from the subscriptions
            // added next.
            PremiumPackSaleStateMachine premiumPackSalesStateMachine = new PremiumPackSaleStateMachine();
            // Subscriptions are made before the machine is returned, so no event raised by a
            // caller can come before them.
            SetupWithSubscriptionThreePricesExperiment(premiumPackSalesStateMachine);
            return premiumPackSalesStateMachine;
        }

        /// <summary>
        /// Takes the interface type, so any IPremiumPackSaleStateMachine gets the same wiring;
        /// handlers are never removed and live as long as the machine.
        /// </summary>
        private void SetupWithSubscriptionThreePricesExperiment(IPremiumPackSaleStateMachine premiumPackSalesStateMachine)
        {
            // Only Prices_three takes this branch; Price_one, or any other value, falls to the
            // else branch.
            if (_subscriptionThreePricesExperiment.Variant == SubscriptionThreePricesExperimentVariants.Prices_three)
            {
                // premium pack
                premiumPackSalesStateMachine.PremiumPackPurchaseFormShownOnHelp += (s, a) => _analytics.HandleEvent(new ShowSubscriptionOfferEvent("premium"));
                // All six premium show events send the same "premium" label whatever place the
                // form appeared in; the place is not passed to the event.
                premiumPackSalesStateMachine.PurchaseFormShownOnDownload += (s, a) => _analytics.HandleEvent(new ShowSubscriptionOfferEvent("premium"));
                premiumPackSalesStateMachine.PurchaseFormShownOnMainPageBanner += (s, a) => _analytics.HandleEvent(new ShowSubscriptionOfferEvent("premium"));
                premiumPackSalesStateMachine.PurchaseFormShownOnSelectSpeed += (s, a) => _analytics.HandleEvent(new ShowSubscriptionOfferEvent("premium"));
                premiumPackSalesStateMachine.PurchaseFormShownOnSelectPremiumConversionFormat += (s, a) => _analytics.HandleEvent(new ShowSubscriptionOfferEvent("premium"));
                premiumPackSalesStateMachine.PurchaseFormShownOnDownloadFasterBanner += (s, a) => _analytics.HandleEvent(new ShowSubscriptionOfferEvent("premium"));


                // remove branding
                premiumPackSalesStateMachine.RemoveBrandingPurchaseFormShownOnHelp += (s, a) => _analytics.HandleEvent(new ShowSubscriptionOfferEvent("remove_branding"));
                // The three remove-branding show events likewise share the "remove_branding"
                // label.
                premiumPackSalesStateMachine.RemoveBrandingPurchaseFormShownOnPopup += (s, a) => _analytics.HandleEvent(new ShowSubscriptionOfferEvent("remove_branding"));
                // Each place maps to one subscription per branch, so a new show event needs a new
                // subscription in both branches to be reported under every variant.
                premiumPackSalesStateMachine.RemoveBrandingPurchaseFormShownOnPlate += (s, a) => _analytics.HandleEvent(new ShowSubscriptionOfferEvent("remove_branding"));

                // premium pack
                premiumPackSalesStateMachine.PaypalOneMonthClickedOnPremiumPackSubscriptionWindow += (s, a) => _analytics.HandleEvent(new ClickSubscriptionOneMonthEvent("paypal_premium_pack"));

                // Click labels combine payment method and pack, paypal or card and then
                // premium_pack or remove_branding; the event type carries the period.
                premiumPackSalesStateMachine.PaypalSixMonthsClickedOnPremiumPackSubscriptionWindow += (s, a) => _analytics.HandleEvent(new ClickSubscriptionSixMonthsEvent("paypal_premium_pack"));

                premiumPackSalesStateMachine.PaypalUnlimitedClickedOnPremiumPackSubscriptionWindow += (s, a) => _analytics.HandleEvent(new ClickSubscriptionUnlimitedEvent("paypal_premium_pack"));

                // The card clicks mirror the three PayPal ones, with the card_premium_pack label.
                premiumPackSalesStateMachine.CardOneMonthClickedOnPremiumPackSubscriptionWindow += (s, a) => _analytics.HandleEvent(new ClickSubscriptionOneMonthEvent("card_premium_pack"));

                premiumPackSalesStateMachine.CardSixMonthsClickedOnPremiumPackSubscriptionWindow += (s, a) => _analytics.HandleEvent(new ClickSubscriptionSixMonthsEvent("card_premium_pack"));

                premiumPackSalesStateMachine.CardUnlimitedClickedOnPremiumPackSubscriptionWindow += (s, a) => _analytics.HandleEvent(new ClickSubscriptionUnlimitedEvent("card_premium_pack"));

                // remove branding
                premiumPackSalesStateMachine.PaypalOneMonthClickedOnRemoveBrandingSubscriptionWindow += (s, a) =>
                                                                                                        _analytics.
                                                                                                            HandleEvent(
                                                                                                                new ClickSubscriptionOneMonthEvent(
                                                                                                                    "paypal_remove_branding"));

                // The remove-branding window repeats the six premium click subscriptions, with
                // labels paypal_remove_branding and card_remove_branding.
                premiumPackSalesStateMachine.PaypalSixMonthsClickedOnRemoveBrandingSubscriptionWindow += (s, a) =>
                                                                                                         _analytics.
                                                                                                             HandleEvent(
                                                                                                                 new
                                                                                                                     ClickSubscriptionSixMonthsEvent(
                                                                                                                         "paypal_remove_branding"));

                // Remove-branding unlimited clicks use ClickSubscriptionUnlimitedEvent, the same
                // type as on the premium window, so only the label separates the packs.
                premiumPackSalesStateMachine.PaypalUnlimitedClickedOnRemoveBrandingSubscriptionWindow += (s, a) =>
                                                                                                         _analytics.
                                                                                                             HandleEvent(
                                                                                                                 new
                                                                                                                     ClickSubscriptionUnlimitedEvent(
                                                                                                                         "paypal_remove_branding"));

                premiumPackSalesStateMachine.CardOneMonthClickedOnRemoveBrandingSubscriptionWindow += (s, a) =>
                                                                                                      _analytics.HandleEvent(
                                                                                                          new
                                                                                                              ClickSubscriptionOneMonthEvent(
                                                                                                                  "card_remove_branding"));

                premiumPackSalesStateMachine.CardSixMonthsClickedOnRemoveBrandingSubscriptionWindow += (s, a) =>
                                                                                                       _analytics.
                                                                                                           HandleEvent(
                                                                                                               new
                                                                                                                   ClickSubscriptionSixMonthsEvent(
                                                                                                                       "card_remove_branding"));

                // This branch has twelve click subscriptions: three periods times two payment
                // methods times two packs.
                premiumPackSalesStateMachine.CardUnlimitedClickedOnRemoveBrandingSubscriptionWindow += (s, a) =>
                                                                                                       _analytics.
                                                                                                           HandleEvent(
                                                                                                               new
                                                                                                                   ClickSubscriptionUnlimitedEvent(
                                                                                                                       "card_remove_branding"));

            }
            else
            {
                // premium pack
                premiumPackSalesStateMachine.PremiumPackPurchaseFormShownOnHelp += (s, a) => _analytics.HandleEvent(new ShowPaidOfferEvent("premium"));
                // The paid branch subscribes the same nine show events as the subscription branch
                // but sends ShowPaidOfferEvent instead, so the two variants can be told apart by
                // event type.
                premiumPackSalesStateMachine.PurchaseFormShownOnDownload += (s, a) => _analytics.HandleEvent(new ShowPaidOfferEvent("premium"));
                premiumPackSalesStateMachine.PurchaseFormShownOnMainPageBanner += (s, a) => _analytics.HandleEvent(new ShowPaidOfferEvent("premium"));
                premiumPackSalesStateMachine.PurchaseFormShownOnSelectSpeed += (s, a) => _analytics.HandleEvent(new ShowPaidOfferEvent("premium"));
                premiumPackSalesStateMachine.PurchaseFormShownOnSelectPremiumConversionFormat += (s, a) => _analytics.HandleEvent(new ShowPaidOfferEvent("premium"));
                premiumPackSalesStateMachine.PurchaseFormShownOnDownloadFasterBanner += (s, a) => _analytics.HandleEvent(new ShowPaidOfferEvent("premium"));

                // remove branding
                premiumPackSalesStateMachine.RemoveBrandingPurchaseFormShownOnHelp += (s, a) => _analytics.HandleEvent(new ShowPaidOfferEvent("remove_branding"));
                premiumPackSalesStateMachine.RemoveBrandingPurchaseFormShownOnPopup += (s, a) => _analytics.HandleEvent(new ShowPaidOfferEvent("remove_branding"));
                premiumPackSalesStateMachine.RemoveBrandingPurchaseFormShownOnPlate += (s, a) => _analytics.HandleEvent(new ShowPaidOfferEvent("remove_branding"));


                //Premium pack
                premiumPackSalesStateMachine.PayPalOneYearClickedOnTwoPricesWindow += (s, a) => _analytics.HandleEvent(new ClickPaidOneYearEvent("paypal_premium_pack"));
                
                // The paid branch has no monthly clicks; each click is a one-year or unlimited
                // choice on a two-prices window.
                premiumPackSalesStateMachine.CardOneYearClickedOnTwoPricesWindow += (s, a) => _analytics.HandleEvent(new ClickPaidOneYearEvent("card_premium_pack"));

                //Premium pack Remove Branding
                premiumPackSalesStateMachine.PayPalOneYearClickedOnRemoveBrandingTwoPricesWindow +=
                    (sender, args) => _analytics.HandleEvent(new ClickPaidOneYearEvent("paypal_remove_branding"));
                // Remove-branding one-year clicks use the remove_branding labels, as in the
                // subscription branch.
                premiumPackSalesStateMachine.CardOneYearClickedOnRemoveBrandingTwoPricesWindow +=
                    (sender, args) => _analytics.HandleEvent(new ClickPaidOneYearEvent("card_remove_branding"));

                //Premium pack On Converted Event
                premiumPackSalesStateMachine.PayPalOneYearClickedOnTwoPricesWindowFromConvertion += (s, a) => _analytics.HandleEvent(new ClickPaidOneYearEvent("paypal_premium_pack"));

                // Clicks on the window opened from a conversion send exactly the same label as
                // clicks on the plain window, so the events alone do not tell the two apart.
                premiumPackSalesStateMachine.CardOneYearClickedOnTwoPricesWindowFromConvertion += (s, a) => _analytics.HandleEvent(new ClickPaidOneYearEvent("card_premium_pack"));

                //Premium pack On Download faster banner
                premiumPackSalesStateMachine.PayPalOneYearClickedOnTwoPricesWindowFromDownloadFasterBanner +=
                    (s, a) => _analytics.HandleEvent(new ClickPaidOneYearEvent("paypal_premium_pack"));

                // The same holds for the window reached from the download-faster banner.
                premiumPackSalesStateMachine.CardOneYearClickedOnTwoPricesWindowFromDownloadFasterBanner +=
                    (s, a) => _analytics.HandleEvent(new ClickPaidOneYearEvent("card_premium_pack"));

                //Unlimited Premium pack
                premiumPackSalesStateMachine.PayPalUnlimitedClickedOnTwoPricesWindow += (s, a) => _analytics.HandleEvent(new ClickPaidUnlimitedEvent("paypal_premium_pack"));

                // Unlimited clicks repeat the one-year layout with ClickPaidUnlimitedEvent: plain,
                // remove-branding, conversion and banner windows, each for PayPal and card.
                premiumPackSalesStateMachine.CardUnlimitedClickedOnTwoPricesWindow += (s, a) => _analytics.HandleEvent(new ClickPaidUnlimitedEvent("card_premium_pack"));

                //Unlimited Premium pack Remove Branding
                premiumPackSalesStateMachine.PayPalUnlimitedClickedOnRemoveBrandingTwoPricesWindow +=
                    (sender, args) => _analytics.HandleEvent(new ClickPaidUnlimitedEvent("paypal_remove_branding"));
                // Remove-branding unlimited clicks, mirroring the one-year pair above.
                premiumPackSalesStateMachine.CardUnlimitedClickedOnRemoveBrandingTwoPricesWindow +=
                    (sender, args) => _analytics.HandleEvent(new ClickPaidUnlimitedEvent("card_remove_branding"));

                //Unlimited Premium pack On Converted Event
                premiumPackSalesStateMachine.PayPalUnlimitedClickedOnTwoPricesWindowFromConvertion += (s, a) => _analytics.HandleEvent(new ClickPaidUnlimitedEvent("paypal_premium_pack"));

                // For example, a card click on the unlimited option from a conversion window sends
                // ClickPaidUnlimitedEvent("card_premium_pack"), the same as a card click on the
                // plain window.
                premiumPackSalesStateMachine.CardUnlimitedClickedOnTwoPricesWindowFromConvertion += (s, a) => _analytics.HandleEvent(new ClickPaidUnlimitedEvent("card_premium_pack"));

                //Unlimited Premium pack On Download faster banner
                premiumPackSalesStateMachine.PayPalUnlimitedClickedOnTwoPricesWindowFromDownloadFasterBanner +=
                    (s, a) => _analytics.HandleEvent(new ClickPaidUnlimitedEvent("paypal_premium_pack"));

                // This branch has sixteen click subscriptions: two periods times four window kinds
                // times two payment methods.
                premiumPackSalesStateMachine.CardUnlimitedClickedOnTwoPricesWindowFromDownloadFasterBanner +=
                    (s, a) => _analytics.HandleEvent(new ClickPaidUnlimitedEvent("card_premium_pack"));
            }
        }

        #endregion
    }
}
