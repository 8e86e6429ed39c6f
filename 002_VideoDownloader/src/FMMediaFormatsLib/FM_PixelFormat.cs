/*
 * Mirrors a pixel-format enumeration from the FMMediaFormatsLib COM library. The `TypeIdentifier`
 * attribute makes this enum type-equivalent with the library's own type, which is identified by
 * the scope GUID and the full name.
 */
namespace FMMediaFormatsLib {
    /// <summary>
    /// Type equivalence works by matching identity and values. Every numeric value below must stay
    /// equal to the library's numbering, because values cross the interop boundary as plain
    /// integers. Renumbering or reordering members would make conversions silently use the wrong
    /// format.
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifier("5D8BA898-05CA-43B8-A0E1-E665381D585D", "FMMediaFormatsLib.FM_PixelFormat")]
    public enum FM_PixelFormat {
        
        /// <summary>
        /// `-1` lies outside the contiguous range `0..59` that the real formats use, so it can
        /// never collide with an actual format.
        /// </summary>
        FM_PIX_FMT_NONE = -1,
        
        FM_PIX_FMT_YUV420P = 0,
        
        FM_PIX_FMT_YUYV422 = 1,
        
        FM_PIX_FMT_RGB24 = 2,
        
        FM_PIX_FMT_BGR24 = 3,
        
        FM_PIX_FMT_YUV422P = 4,
        
        FM_PIX_FMT_YUV444P = 5,
        
        FM_PIX_FMT_YUV410P = 6,
        
        FM_PIX_FMT_YUV411P = 7,
        
        FM_PIX_FMT_GRAY8 = 8,
        
        FM_PIX_FMT_MONOWHITE = 9,
        
        FM_PIX_FMT_MONOBLACK = 10,
        
        FM_PIX_FMT_PAL8 = 11,
        
        FM_PIX_FMT_YUVJ420P = 12,
        
        FM_PIX_FMT_YUVJ422P = 13,
        
        FM_PIX_FMT_YUVJ444P = 14,
        
        FM_PIX_FMT_XVMC_MPEG2_MC = 15,
        
        FM_PIX_FMT_XVMC_MPEG2_IDCT = 16,
        
        FM_PIX_FMT_UYVY422 = 17,
        
        FM_PIX_FMT_UYYVYY411 = 18,
        
        FM_PIX_FMT_BGR8 = 19,
        
        FM_PIX_FMT_BGR4 = 20,
        
        FM_PIX_FMT_BGR4_BYTE = 21,
        
        FM_PIX_FMT_RGB8 = 22,
        
        FM_PIX_FMT_RGB4 = 23,
        
        FM_PIX_FMT_RGB4_BYTE = 24,
        
        FM_PIX_FMT_NV12 = 25,
        
        FM_PIX_FMT_NV21 = 26,
        
        FM_PIX_FMT_ARGB = 27,
        
        FM_PIX_FMT_RGBA = 28,
        
        FM_PIX_FMT_ABGR = 29,
        
        FM_PIX_FMT_BGRA = 30,
        
        FM_PIX_FMT_GRAY16BE = 31,
        
        FM_PIX_FMT_GRAY16LE = 32,
        
        FM_PIX_FMT_YUV440P = 33,
        
        FM_PIX_FMT_YUVJ440P = 34,
        
        FM_PIX_FMT_YUVA420P = 35,
        
        FM_PIX_FMT_VDPAU_H264 = 36,
        
        FM_PIX_FMT_VDPAU_MPEG1 = 37,
        
        FM_PIX_FMT_VDPAU_MPEG2 = 38,
        
        FM_PIX_FMT_VDPAU_WMV3 = 39,
        
        FM_PIX_FMT_VDPAU_VC1 = 40,
        
        FM_PIX_FMT_RGB48BE = 41,
        
        FM_PIX_FMT_RGB48LE = 42,
        
        FM_PIX_FMT_RGB565BE = 43,
        
        FM_PIX_FMT_RGB565LE = 44,
        
        FM_PIX_FMT_RGB555BE = 45,
        
        FM_PIX_FMT_RGB555LE = 46,
        
        FM_PIX_FMT_BGR565BE = 47,
        
        FM_PIX_FMT_BGR565LE = 48,
        
        FM_PIX_FMT_BGR555BE = 49,
        
        FM_PIX_FMT_BGR555LE = 50,
        
        FM_PIX_FMT_VAAPI_MOCO = 51,
        
        FM_PIX_FMT_VAAPI_IDCT = 52,
        
        FM_PIX_FMT_VAAPI_VLD = 53,
        
        FM_PIX_FMT_YUV420PLE = 54,
        
        FM_PIX_FMT_YUV420PBE = 55,
        
        FM_PIX_FMT_YUV422PLE = 56,
        
        FM_PIX_FMT_YUV422PBE = 57,
        
        FM_PIX_FMT_YUV444PLE = 58,
        
        FM_PIX_FMT_YUV444PBE = 59,
        
        /// <summary>
        /// The real formats run without gaps from 0 to 59, so `60` equals their count. Code that
        /// loops from 0 up to this member covers each real format exactly once.
        /// </summary>
        FM_PIX_FMT_NB = 60,
    }
}
