/*
 * Three aspect choices: Standart, WideScreen and Movie, with nothing else attached.
 */
namespace VideoDownloader.Enums
{
    public enum VideoAspect
    {
        Standart,
        WideScreen,
        Movie
    }
}
