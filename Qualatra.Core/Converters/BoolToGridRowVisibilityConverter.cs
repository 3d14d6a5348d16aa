/*
 * Supplies the back-conversion of a partial value converter, returning null for every input
 * whatever value comes back from the view.
 */
using System;
using System.Globalization;
using Qualatra.Core.Helpers;
using Xamarin.Forms;

namespace Qualatra.Core.Converters
{
    public partial class BoolToGridRowVisibilityConverter:IValueConverter
    {
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
