/*
 * Wraps the Win32 `ClientToScreen` and `MoveWindow` calls. `ClientToScreenWithDPI` converts a
 * client point to screen pixels and then divides by the visual's DPI scale, so the result is in
 * WPF device-independent units.
 */
namespace VideoDownloader.Tools
{
    using System;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Media;

    internal static class Win32Tools
    {
        /// <summary>
        /// Two `int` fields in this order match the layout of the Win32 `POINT` passed by
        /// reference. `Convert.ToInt32` rounds fractional WPF coordinates to the nearest integer.
        /// </summary>
        public struct POINT
        {
            public int X;
            public int Y;

            public POINT(Point pt)
            {
                X = Convert.ToInt32(pt.X);
                Y = Convert.ToInt32(pt.Y);
            }
        }

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool ClientToScreen(IntPtr hWnd, ref POINT lpPoint);

        [DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
        internal static extern bool MoveWindow(IntPtr hWnd, int X, int Y, int nWidth, int nHeight, bool bRepaint);

        /// <summary>
        /// The scale factors come from `TransformToDevice` and are clamped to at least 1, so the
        /// result is never enlarged. For example, at 150% scaling `M11` is 1.5, and a screen X of
        /// 300 becomes 200. The point is scaled even when `ClientToScreen` fails; that failure is
        /// reported only through the returned value.
        /// </summary>
        public static bool ClientToScreenWithDPI(IntPtr hWnd, Visual visual, ref POINT lpPoint)
        {
            var retVal = ClientToScreen(hWnd, ref lpPoint);

            double dpiFactorX = 1.0;
            double dpiFactorY = 1.0;

            var source = PresentationSource.FromVisual(visual);
            if (source != null)
            {
                var matrix = source.CompositionTarget.TransformToDevice;
                dpiFactorX = matrix.M11;
                dpiFactorY = matrix.M22;
            }

            if (dpiFactorX < 1)
                dpiFactorX = 1;
            if (dpiFactorY < 1)
                dpiFactorY = 1;

            lpPoint.X = Convert.ToInt32(lpPoint.X / dpiFactorX);
            lpPoint.Y = Convert.ToInt32(lpPoint.Y / dpiFactorY);
            return retVal;
        }
    }
}
