/*
 * Chooses the on-screen keyboard from a boolean: true or null gives the text keyboard, false gives
 * the numeric keyboard, and converting back is not supported.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Qualatra.Core.Converters
{
    public class BoolToTypeKeyboardConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null ? Keyboard.Text : (bool)value ? Keyboard.Text : Keyboard.Numeric;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
