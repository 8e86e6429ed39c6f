/*
 * Supplies no thumbnail: Thumbnail always returns null.
 */
using System.Drawing;
using Monetization.Services;

namespace VideoDownloader.Services
{
    public class PaidFunctionalityAttentionPopupThumbnailProvider : IPaidFunctionalityAttentionPopupThumbnailProvider
    {
        public Image Thumbnail => null;
    }
}
