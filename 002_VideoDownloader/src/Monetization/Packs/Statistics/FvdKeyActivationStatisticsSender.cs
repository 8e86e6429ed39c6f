/*
 * Fills in the key activation statistics sender base with the fixed short app name "fvd".
 */
using VideoDownloader.Monetization.Packs.Common.Models;

namespace VideoDownloader.Monetization.Packs.Statistics
{
    public class FvdKeyActivationStatisticsSender : KeyActivationStatisticsSenderBase
    {
        #region METHODS

        public override string GetAppShortName()
        {
            return "fvd";
        }

        #endregion //METHODS
    }
}
