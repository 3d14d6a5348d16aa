using System;
using System.Globalization;
using Xamarin.Forms;

namespace Qualatra.Converters
{
    /// <summary>
    /// Shows a number in an entry and reads the typed text back as the bound number type; text
    /// that is not a number gives 0.
    /// </summary>
    public class DecimalConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is IFormattable f ? f.ToString(null, culture) : value?.ToString();

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var type = Nullable.GetUnderlyingType(targetType) ?? targetType;
            decimal.TryParse(value as string, NumberStyles.Number, culture, out var number);
            return System.Convert.ChangeType(number, type, culture);
        }
    }
}
