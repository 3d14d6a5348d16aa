/*
 * Turns a boolean into a grid row or column size: true gives an Auto length sized to its content,
 * while false, null or a non-boolean value gives zero, collapsing it.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Qualatra.Core.Converters
{
    public class ColisToVisibilityConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null ? new GridLength(0) : !(value is bool) ? new GridLength(0) : (bool)value ? new GridLength(1, GridUnitType.Auto) : new GridLength(0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("The method or operation is not implemented.");
        }
    }
}
