/*
 * Device kinds: an Apple device, or None for no device.
 */
namespace VideoDownloader.Enums
{
    public enum DeviceType
    {
        AppleDevice,
        None
    }
}
