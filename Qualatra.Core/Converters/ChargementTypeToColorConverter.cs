/*
 * Colours an item by its piece type code: the loading type gets the loading icon colour, the
 * unloading type gets the unloading icon colour, and null or any other type stays transparent.
 */
using System;
using System.Globalization;
using Qualatra.Core.Helpers;
using Xamarin.Forms;

namespace Qualatra.Core.Converters
{
    public class ChargementTypeToColorConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must unbox as an int, such as a boxed int or int-based enum, for these
            // comparisons to run.
            return value == null ? Color.Transparent : (int)value == (int)Constants.EnumPieceType.Chargement ? Constants.ChargementIconColor : (int)value == (int)Constants.EnumPieceType.Dechargement ? Constants.DechargementIconColor : Color.Transparent;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
