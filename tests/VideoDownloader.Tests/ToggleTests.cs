using Toggling;
using Xunit;

namespace VideoDownloader.Tests
{
    /// <summary>
    /// App.config of this project turns on DecelerationConfigToggle only.
    /// </summary>
    public class ToggleTests
    {
        [Fact]
        public void IsEnabled_OnFromConfig_OffWhenAbsent()
        {
            Assert.True(Configuration.IsEnabled<DecelerationConfigToggle>());
            Assert.False(Configuration.IsEnabled<FreeFvdConfigToggle>());
        }
    }
}
