/*
 * Checks that an enum value's GetDescription returns its text from DorteTra's resources once that
 * resource manager is set.
 */
using DownloaderCommon;
using VideoDownloader.Enums;
using Xunit;

namespace VideoDownloader.Tests
{
    public class EnumDescriptionTests
    {
        [Fact]
        public void GetDescription_ReadsLocalizableDescriptionTextFromDorteTra()
        {
            LocalizableDescriptionAttribute.ResourceManager = DorteTra.ResourceManager;

            Assert.Equal("Download error", PopupMessageType.DownloadError.GetDescription());
        }
    }
}
