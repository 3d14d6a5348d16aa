/*
 * Maps a boolean binding value to text alignment: true or null aligns to Start, false aligns to
 * End, and converting back is not supported.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Qualatra.Core.Converters
{
    public class BoolToAlignConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null ? TextAlignment.Start : (bool)value ? TextAlignment.Start : TextAlignment.End;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
