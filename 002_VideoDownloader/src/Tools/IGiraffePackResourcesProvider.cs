/*
 * Returns resource strings for the Giraffe pack offer and for its description.
 */
namespace VideoDownloader.Tools
{
    public interface IGiraffePackResourcesProvider
    {
        string GetResourceForGiraffePackOffer();
        string GetResourceForGiraffePackDescription();
    }
}
