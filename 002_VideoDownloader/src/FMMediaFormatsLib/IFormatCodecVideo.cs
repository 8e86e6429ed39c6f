/*
 * Declares a video codec format as an imported COM interface: ComImport and the Guid bind it to
 * the native type, TypeIdentifier lets it match that type as an embedded interop type, and each
 * DispId names the dispatch member a call goes to. Codec name, bitrate, options, pixel format,
 * time base and pass count can be read and written, while width, height and frame rate are read
 * only, and InitBySampleAspect sets size and sample aspect in one call.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace FMMediaFormatsLib
{
    [Guid("2253A8B2-F4E1-4D56-BD01-A8BD95232812")]
    [TypeIdentifier]
    [ComImport]
    public interface IFormatCodecVideo : IFormatCodecBase, IFormatBase
    {
        string CodecBSTR
        {
            [DispId(100)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [DispId(100)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }

        int Bitrate
        {
            [DispId(103)]
            get;
            [DispId(103)]
            [param: In]
            set;
        }

        /// <summary>
        /// IndexerName gives the indexer the member name CodecOptions; each int index reads or
        /// writes one option string.
        /// </summary>
        [IndexerName("CodecOptions")]
        string this[[In] int iIndex]
        {
            [DispId(104)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [DispId(104)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }

        int Width
        {
            [DispId(200)]
            get;
        }

        int Height
        {
            [DispId(201)]
            get;
        }

        double FrameRate
        {
            [DispId(202)]
            get;
        }

        FM_PixelFormat PixelFormat
        {
            [DispId(206)]
            get;
            [DispId(206)]
            [param: In]
            set;
        }

        /// <summary>
        /// Time base is the fraction TimeBaseNum over TimeBaseDen, held as two ints set separately.
        /// </summary>
        int TimeBaseNum
        {
            [DispId(207)]
            get;
            [DispId(207)]
            [param: In]
            set;
        }

        int TimeBaseDen
        {
            [DispId(208)]
            get;
            [DispId(208)]
            [param: In]
            set;
        }

        [DispId(221)]
        void InitBySampleAspect([In] int newWidth, [In] int newHeight, [In] int newSampleAspectX, [In] int newSampleAspectY);

        int PassCount
        {
            [DispId(230)]
            get;
            [DispId(230)]
            [param: In]
            set;
        }
    }
}
