/*
 * Mirrors a sample-format enumeration from the COM library through type equivalence, so the
 * numeric values must match the library's.
 */
namespace FMMediaFormatsLib {
    [System.Runtime.InteropServices.TypeIdentifier("5D8BA898-05CA-43B8-A0E1-E665381D585D", "FMMediaFormatsLib.FM_SampleFormat")]
    public enum FM_SampleFormat {
        
        FM_SAMPLE_FMT_NONE = -1,
        
        FM_SAMPLE_FMT_U8 = 0,
        
        FM_SAMPLE_FMT_S16 = 1,
        
        FM_SAMPLE_FMT_S32 = 2,
        
        FM_SAMPLE_FMT_FLT = 3,
        
        FM_SAMPLE_FMT_DBL = 4,
        
        /// <summary>
        /// Equals the count of real formats, which run from 0 to 4.
        /// </summary>
        FM_SAMPLE_FMT_NB = 5,
    }
}
