/*
 * Price tag control for the two-price offer. It registers four attached properties (a title, a
 * strikeout price, a visibility flag and an image path). Each has static Get and Set accessors, so
 * markup can set them on elements. The constructor only loads the markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace VideoDownloader.Views.Packs.Install
{
    /// <summary>
    /// Страйкаут, текущая цена, строка для титла, картинка
    /// </summary>
    public partial class TwoPricesPackPriceTag
    {
        /// <summary>
        /// Defaults to an empty string, unlike the strikeout price and image path, which default to
        /// null.
        /// </summary>
        public static readonly DependencyProperty PriceTitleProperty = DependencyProperty.RegisterAttached(
            "PriceTitle", typeof(string), typeof(TwoPricesPackPriceTag), new PropertyMetadata(string.Empty)
        );

        public static readonly DependencyProperty StrikeoutPriceProperty = DependencyProperty.RegisterAttached(
            "StrikeoutPrice",
            typeof(string),
            typeof(TwoPricesPackPriceTag),
            new PropertyMetadata(null)
        );

        /// <summary>
        /// Stored as a bool with default false, so the (bool) cast in GetPriceVisibility cannot
        /// fail on an element where the property was never set.
        /// </summary>
        public static readonly DependencyProperty PriceVisibilityProperty = DependencyProperty.RegisterAttached(
            "PriceVisibility", typeof(bool), typeof(TwoPricesPackPriceTag), new PropertyMetadata(false)
        );

        public static readonly DependencyProperty PriceImageProperty = DependencyProperty.RegisterAttached(
            "PriceImage", typeof(string), typeof(TwoPricesPackPriceTag), new PropertyMetadata(null)
        );

        /// <summary>
        /// Accepts any DependencyObject, while the other three accessor pairs require a UIElement.
        /// </summary>
        public static string GetPriceTitle(DependencyObject obj)
        {
            return (string) obj.GetValue(PriceTitleProperty);
        }

        public static void SetPriceTitle(DependencyObject obj, string value)
        {
            obj.SetValue(PriceTitleProperty, value);
        }

        /// <summary>
        /// Returns null when nothing was set, because null is the registered default.
        /// </summary>
        public static string GetStrikeoutPrice(UIElement element)
        {
            return (string) element.GetValue(StrikeoutPriceProperty);
        }

        public static void SetStrikeoutPrice(UIElement element, string value)
        {
            element.SetValue(StrikeoutPriceProperty, value);
        }

        public static bool GetPriceVisibility(UIElement element)
        {
            return (bool) element.GetValue(PriceVisibilityProperty);
        }

        public static void SetPriceVisibility(UIElement element, bool value)
        {
            element.SetValue(PriceVisibilityProperty, value);
        }

        public static string GetPriceImage(UIElement element)
        {
            return (string) element.GetValue(PriceImageProperty);
        }

        public static void SetPriceImage(UIElement element, string value)
        {
            element.SetValue(PriceImageProperty, value);
        }

        /// <summary>
        /// InitializeComponent loads the markup; without it the control has no content.
        /// </summary>
        public TwoPricesPackPriceTag()
        {
            InitializeComponent();
        }
    }
}
