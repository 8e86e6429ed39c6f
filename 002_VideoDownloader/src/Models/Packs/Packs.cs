/*
 * Names the sellable packs, each given a display name through DiplayName.
 */
using DownloaderCommon;

namespace VideoDownloader.Models.Packs
{
    public enum Packs
    {
        [DiplayName("Premium Pack")]
        Premium,
        [DiplayName("Super Sale Pack")]
        SuperSale
    }
}
