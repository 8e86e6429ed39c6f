/*
 * Supplies the resource path of the logo image a view shows.
 */
namespace VideoDownloader.ViewModels
{
    interface IFVDLogoProvider
    {
        string GetFvdLogo();
    }
}
