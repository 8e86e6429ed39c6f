/*
 * Maps a download task's status to the color scheme a bound control is drawn with; it works one
 * way only, since converting back throws.
 */
namespace VideoDownloader.Converters
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using Enums;
    using Dravoto.CustomControls;

    [ValueConversion(typeof(TaskStatus), typeof(ColorScheme))]
    public class TaskStatusToColorSchemeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            // Any non-null value that is not a TaskStatus falls through to the final return null,
            // the same result as a null input.
            if (value is TaskStatus)
            {
                TaskStatus taskStatus = (TaskStatus)value;
                switch (taskStatus)
                {
                    // Downloading and Extracting share dark green, so both active phases look the
                    // same.
                    case TaskStatus.Downloading:
                    case TaskStatus.Extracting:
                        return ColorScheme.DarkGreen;

                    case TaskStatus.Converting:
                        return ColorScheme.GradientBlue;


                    case TaskStatus.PausedDownloading:
                    case TaskStatus.PausedConverting:
                        return ColorScheme.DarkOrange;

                    // Every status not listed above gets the black gradient.
                    default:
                        return ColorScheme.GradientBlack;
                }
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }
}
