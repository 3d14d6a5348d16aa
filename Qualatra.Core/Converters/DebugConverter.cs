/*
 * Pass-through converter for inspecting bindings: both directions return the value unchanged, and
 * Convert breaks into the debugger whenever the value is non-null so it can be examined.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using Xamarin.Forms;

namespace Qualatra.Core.Converters
{
    public class DebugConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
                Debugger.Break();

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
