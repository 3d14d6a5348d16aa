/*
 * Converts a bound value back to a bool that is true only when the value is a T equal to TrueValue
 * under the default equality comparer; null or another type gives false.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Qualatra.Core.Converters
{
    public partial class BoolToValueConverter<T>
    {
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is T v && EqualityComparer<T>.Default.Equals(v, TrueValue);
        }
    }
}
