/*
 * Declares an imported COM interface for a file media source: Open takes a file name as a BSTR and
 * returns an int, while GetFormat and GetTrackCodecFormat, the latter per track type and index,
 * return bare IUnknown objects.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace FMMediaSourceLib
{
    [Guid("D651F198-1900-4BC3-9D6B-40890060E76C")]
    [TypeIdentifier]
    [ComImport]
    public interface IMediaSourceFile : IMediaSourceContainer, IMediaSourceStreams, IMediaSource
    {
        [DispId(14)]
        [return: MarshalAs(UnmanagedType.IUnknown)]
        object GetTrackCodecFormat([In] int TrackType, [In] int TrackIndex);

        [DispId(200)]
        [return: MarshalAs(UnmanagedType.IUnknown)]
        object GetFormat();

        [DispId(301)]
        int Open([In][MarshalAs(UnmanagedType.BStr)] string FileName);
    }
}
