using System.Collections.Generic;
using System.Windows;
using Analytics;
using Analytics.Events.FVD;
using Monetization.Services.TextProviders.PackInstalled;

namespace Monetization.Services
{
    /// <summary>
    /// Shows the notice of an activated pack.
    /// </summary>
    public interface INotifyDialogShower
    {
        void Show();
    }

    public interface INotifyDialogShowerFactory
    {
        INotifyDialogShower CreateNotifyDialogShower(IPackInstalledTextProvider textProvider);
    }

    public class NotifyDialogShowerFactory : INotifyDialogShowerFactory
    {
        public INotifyDialogShower CreateNotifyDialogShower(IPackInstalledTextProvider textProvider) => new NotifyDialogShower(textProvider);

        private class NotifyDialogShower : INotifyDialogShower
        {
            private readonly IPackInstalledTextProvider _textProvider;

            public NotifyDialogShower(IPackInstalledTextProvider textProvider)
            {
                _textProvider = textProvider;
            }

            public void Show()
            {
                MessageBox.Show(_textProvider.Text, _textProvider.Title);
            }
        }
    }

    /// <summary>
    /// The program's short name in the sales texts and statistics.
    /// </summary>
    public class FvdApplicationShortNameProvider
    {
        public string GetShortName() => "FVD";
    }

    /// <summary>
    /// The sales events of the exit offer, told apart by the offer's origin.
    /// </summary>
    public class ExitOfferEventsFactory
    {
        private readonly string _pack;

        public ExitOfferEventsFactory(Analytics.Events.KingLevel.App app)
        {
            _pack = "exit_offer_" + app.ToString().ToLowerInvariant();
        }

        public IEvent CreateShowEvent() => new ShowPaidOfferEvent(_pack);
        public IEvent CreateClickEvent() => new ClickPaidUnlimitedEvent(_pack);
    }

    /// <summary>
    /// A product of a sales form at its price.
    /// </summary>
    public class PackOffer
    {
        public PackOffer(string product, string name, decimal price, string currency, bool isUnlimited)
        {
            Product = product;
            Name = name;
            Price = price;
            Currency = currency;
            IsUnlimited = isUnlimited;
        }

        public string Product { get; }
        public string Name { get; }
        public decimal Price { get; }
        public string Currency { get; }
        public bool IsUnlimited { get; }
    }
}
