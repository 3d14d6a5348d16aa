using System;
using System.Globalization;
using Xamarin.Forms;

namespace Qualatra.Converters
{
    /// <summary>
    /// Gives the value unchanged: icon names that are their own glyphs, and a converter key whose
    /// name is hidden (VisiteShowPage).
    /// </summary>
    public class PassThroughConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => value;
    }
}
