// Stands for the maker's site-scraping SDK FMDownloaderSDK, which is not available here: only the
// members that the compiled files use.
namespace FMDownloaderSDK
{
    /// <summary>
    /// The sites the SDK names; Invalid is an address of no site it knows.
    /// </summary>
    public enum SiteID
    {
        Invalid,
        Youtube,
        Facebook,
        Niconico,
        Yandex,
        Vkontakte,
        Mail_ru,
        Youporn,
        Youjizz,
        Xvideos,
        Xhamster,
        Tube8,
        Redtube,
        Pornotube,
        Pornhub,
        Mporn,
        Xnxx,
        Vimeo,
        Vevo,
        Veoh,
        Tds,
        Stupidvideos,
        Sps,
        Photobucket,
        Novamov,
        Mtvusa,
        Mtvgermany,
        Metacafe,
        Megavideo,
        Liveleak,
        Jizzhut,
        Hulu,
        Google,
        Dailymotion,
        Cc,
        Break
    }
}
