/*
 * Pairs a selection result with a cover bitmap so that both travel together as a single value.
 */
using System.Drawing;
using VideoDownloader.Model;

namespace VideoDownloader
{
    public struct QualitySelectionResult
    {
        public AbstractSelectionResult Result;
        public System.Drawing.Bitmap Cover;

        public QualitySelectionResult(AbstractSelectionResult result, Bitmap cover)
        {
            Result = result;
            Cover = cover;
        }
    }
}
