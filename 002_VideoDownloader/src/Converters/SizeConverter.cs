/*
 * Turns a kilobyte count from a binding into text in KB, MB or GB with up to two decimals; it
 * converts one way only, and ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace VideoDownloader.Converters
{
    /// <summary>
    /// A size in kilobytes as the views show it: "512 KB", "1.5 MB", "2.25 GB".
    /// </summary>
    public class SizeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var kilobytes = System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
            // The thresholds step by 1024: 1536 KB is not below 1024, so it gives 1.5 MB, and
            // 2359296 KB gives 2.25 GB. The value is read with the invariant culture but printed
            // with the binding's culture, so 1.5 may show as 1,5.
            if (kilobytes < 1024) return string.Format(culture, "{0:0.##} KB", kilobytes);
            if (kilobytes < 1024 * 1024) return string.Format(culture, "{0:0.##} MB", kilobytes / 1024);
            return string.Format(culture, "{0:0.##} GB", kilobytes / 1024 / 1024);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
