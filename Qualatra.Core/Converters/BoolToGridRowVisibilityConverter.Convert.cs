/*
 * Turns a binding value into a grid row height: only a true bool gives an auto-sized row, while
 * false, null or a non-bool collapse the row to zero.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Qualatra.Core.Converters
{
    public partial class BoolToGridRowVisibilityConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool visible && visible ? GridLength.Auto : new GridLength(0);
        }
    }
}
