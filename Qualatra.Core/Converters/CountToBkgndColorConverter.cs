/*
 * Picks a background from a count: null or a count of zero or less stays transparent, and any
 * positive count gets one fixed hex colour string.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Qualatra.Core.Converters
{
    public class CountToBkgndColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null ? Color.Transparent : (int)value <= 0 ? (object)Color.Transparent : "#B0CE1352";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
