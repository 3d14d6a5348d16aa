using System;
using System.Globalization;
using Xamarin.Forms;

namespace Qualatra.Converters
{
    /// <summary>
    /// True when the value is set: a string must be non-empty, anything else non-null.
    /// </summary>
    public class IsNotNullOrEmptyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is string s ? !string.IsNullOrEmpty(s) : value != null;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
