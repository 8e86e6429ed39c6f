/*
 * Supplies the text for pack offer windows: a base set of a window title, an offer title, a
 * features header and four feature lines, extended by subscription and trial variants with their
 * own extra strings.
 */
using Monetization.Packs.Util;

namespace VideoDownloader.Services.TextProviders
{
    public interface IPackTextProvider
    {
        string WindowTitle { get;}
        string OfferTitle { get;}
        string FeaturesHeader { get; }
        string FirstFeature { get;}
        string SecondFeature { get;}
        string ThirdFeature { get;}
        string FourthFeature { get;}
    }

    /// <summary>
    /// Adds the texts for choosing a subscription plan, with the prompt split into a main part and
    /// a bold part, plus button captions and bottom captions.
    /// </summary>
    public interface ISubscriptionPackTextProvider : IPackTextProvider
    {
        string ChooseSubscriptionPlanMainPart { get;}
        string ChooseSubscriptionPlanBoldPart { get;}
        string ShortPeriodButtonTitle {get;}
        string LongPeriodButtonTitle {get;}
        string UnlimitedPeriodButtonTitle { get;}
        string MonthBottomTitle { get;}
        string OneTimeBottomTitle { get;}
    }

    /// <summary>
    /// Adds the trial offer description, split into a plain part and a highlighted part, and an
    /// advertising slogan.
    /// </summary>
    public interface ITrialPackTextProvider : IPackTextProvider
    {
        string OfferDescriptionMainPart { get;}
        string OfferDescriptionHighlightedPart { get; }
        string OfferAdvertisingSlogan { get; }
    }
}
