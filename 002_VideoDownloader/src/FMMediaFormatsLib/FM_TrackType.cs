/*
 * Mirrors a track-type enumeration from the COM library, where video, audio, subtitle and other
 * each use one bit, and `240` is `16 | 32 | 64 | 128`.
 */
namespace FMMediaFormatsLib {
    [System.Runtime.InteropServices.TypeIdentifier("5d8ba898-05ca-43b8-a0e1-e665381d585d", "FMMediaFormatsLib.FM_TrackType")]
    public enum FM_TrackType {
        
        FM_TRACK_VIDEO = 16,
        
        FM_TRACK_AUDIO = 32,
        
        FM_TRACK_SUBTITLE = 64,
        
        FM_TRACK_OTHER = 128,
        
        FM_TRACK_ALL = 240,
        
        FM_TRACK_MAX_NUMBER = 144,
    }
}
