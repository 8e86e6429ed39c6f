/*
 * Provides the file path of the box image for the trial pack offer.
 */
namespace VideoDownloader.Services.ImageProviders
{
    public interface ITrialPackImageProvider
    {
        string BoxImagePath { get; }
    }
}
