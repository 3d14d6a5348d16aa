/*
 * Maps a default-action enum value to the title constant shown for it, one title for each of
 * piece, transaction, visit and quick add. Null returns null and any other value throws.
 */
using System;
using System.Globalization;
using Qualatra.Core.Extensions;
using Qualatra.Core.Helpers;
using Xamarin.Forms;

namespace Qualatra.Core.Converters
{
    public class IdActionToIconTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return null;

            // The value must unbox as a DefaultAction or its underlying integer; any other type
            // makes this cast throw.
            var defaultAction = (Constants.DefaultAction)value;

            switch (defaultAction)
            {
                case Constants.DefaultAction.Piece:
                    return Constants.TitlePiece;
                case Constants.DefaultAction.Transact:
                    return Constants.TitleTransact;
                case Constants.DefaultAction.Visite:
                    return Constants.TitleVisite;
                case Constants.DefaultAction.QuickAdd:
                    return Constants.TitleQuickAdd;
                default:
                    // Throwing here means an action value with no matching title fails at
                    // conversion time instead of silently showing a default.
                    throw new ArgumentOutOfRangeException();
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
