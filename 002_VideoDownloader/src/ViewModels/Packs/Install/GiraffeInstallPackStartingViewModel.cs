/*
 * Starting screen of the giraffe discount offer. It builds its display texts once in the
 * constructor from the resource and discount providers and maps both payment buttons to the
 * payment factory. It sends no activation statistics. The view-side animal window controller shows
 * the giraffe window only while the current view model is of this exact type, so renaming or
 * replacing the type breaks that check.
 */
using System;
using System.Globalization;
using System.Windows.Input;
using Common.Commands;
using Common.Monetization;
using Common.Tools;
using VideoDownloader.Tools;
using VideoDownloader.ViewModels.Packs.Factories;
using Common.Services;

namespace VideoDownloader.ViewModels.Packs.Install
{
    public class GiraffeInstallPackStartingViewModel : InstallPackStartingViewModel
    {
        private readonly IPaymentFactory _paymentFactory;

        public GiraffeInstallPackStartingViewModel(IPackInstallViewModelsFactory viewModelFactory,
            Action<Common.ViewModels.ViewModelBase> changeViewModel,
            IPaymentFactory paymentFactory,
            IGiraffePackResourcesProvider resourceProvider,
            IDiscountPackProvider packPricesProvider)
            : base(viewModelFactory, changeViewModel)
        {
            // The title is blanked and the window height fixed at 339 for this layout. The loaded
            // command is a no-op, so a binding to it has something to execute.
            _paymentFactory = paymentFactory;
            Title = string.Empty;
            WindowHeight = 339;
            WindowLoadedCommand = new DelegateCommand(() => { });
            PackName = resourceProvider.GetResourceForGiraffePackDescription();
            // The offer resource is used as a format string whose placeholder receives the
            // discount value.
            PackOffer = string.Format(resourceProvider.GetResourceForGiraffePackOffer(), packPricesProvider.GetDiscount());
            // The discount price is formatted with the invariant culture, so its digits and
            // separator don't follow the user's regional settings.
            OfferText = string.Format(DorteTra.LblGiraffeDiscountFooter, packPricesProvider.GetDiscountPrice().ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Команда для перехвата загрузки окна
        /// </summary>
        public ICommand WindowLoadedCommand { get; private set; }

        /// <summary>
        /// Название набора
        /// </summary>
        public string PackName { get; }

        /// <summary>
        /// Описание скидки
        /// </summary>
        public string PackOffer { get; }

        /// <summary>
        /// Текст под кнопками
        /// </summary>
        public string OfferText { get; }

        protected override IWebPayment GetPayPalPayment()
        {
            return _paymentFactory.GetPayPalPayment();
        }

        protected override IWebPayment GetFastSpringPayment()
        {
            // The card web payment fills the FastSpring slot here, as it does in the King Level
            // and conversion starting view models.
            return _paymentFactory.GetCardWebPayment();
        }

        /// <summary>
        /// Left empty, so a click on either payment button reports nothing for this pack.
        /// </summary>
        protected override void SendActivateStatistics()
        {
        }

        protected override void SendActivateByCardStatistics()
        {
        }
    }
}
