/*
 * Produces the label shown for a piece: loading and unloading pieces get a fixed loading or
 * unloading label chosen by the entry direction of their type, and all other pieces use their
 * type's own label.
 */
using System;
using System.Globalization;
using Qualatra.Core.Entities;
using Qualatra.Core.Helpers;
using Xamarin.Forms;

namespace Qualatra.Core.Converters
{
    public class PieceTypeToLabelConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return null;


            Piece piece;
            if ((piece = value as Piece) != null)
            {
                if (piece.IsChrgDechrg)
                {
                    // An entry type counts as loading; any other direction is labelled as
                    // unloading.
                    if (piece.Type.IsEntree)
                        return Constants.ChargementLabel;
                    else
                        return Constants.DechargementLabel;
                }
                else
                {
                    return piece.Type.Label;
                }
            }

            // Any value that is not a Piece gives null, the same as a null value.
            return null;
        }


        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

}
