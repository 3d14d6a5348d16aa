/*
 * Generic converter whose TrueValue and FalseValue are set by the consumer; Convert returns
 * TrueValue only for a boxed true, and FalseValue for false, null or any non-boolean value.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Xamarin.Forms;

namespace Qualatra.Core.Converters
{
    public partial class BoolToValueConverter<T> : IValueConverter
    {
        public T TrueValue { get; set; }
        public T FalseValue { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool) ? FalseValue : (bool)value ? TrueValue : FalseValue;
        }
    }
}
