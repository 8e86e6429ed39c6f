/*
 * Answers, for one detected AbstractInfo, whether the remove-branding element is visible.
 */
using FMDownloaderSDK;

namespace VideoDownloader.Features
{
    public interface IRemoveBrandingEmergenceDeterminator
    {
        bool CheckIsVisibleFor(AbstractInfo videoInfo);
    }
}
