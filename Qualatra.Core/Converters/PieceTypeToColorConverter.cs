/*
 * Gives each piece type code its own colour, parsed from a hex string per type; the loading and
 * unloading types reuse the shared icon colour constants. Null returns a hex string directly, and
 * any unlisted type falls back to that same hex as a parsed colour.
 */
using System;
using System.Globalization;
using Qualatra.Core.Helpers;
using Xamarin.Forms;

namespace Qualatra.Core.Converters
{
    public class PieceTypeToColorConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return "#000";

            // The value must unbox as an int; the enum members are cast to int so the switch
            // compares plain integers.
            var type = (int)value;
            // Each case maps one type to one colour; for example, a value equal to the Transfert
            // type's integer returns the colour parsed from "#707B7C".
            switch (type)
            {
                case (int)Constants.EnumPieceType.FactureVente:
                    return Color.FromHex("#16a085");
                case (int)Constants.EnumPieceType.FactureAchat:
                    return Color.FromHex("#27ae60");
                case (int)Constants.EnumPieceType.CommandeClient:
                    return Color.FromHex("#2980b9");
                case (int)Constants.EnumPieceType.CommandeFournisseur:
                    return Color.FromHex("#8e44ad");
                case (int)Constants.EnumPieceType.RetClient:
                    return Color.FromHex("#8F00FF");
                case (int)Constants.EnumPieceType.RetFournisseur:
                    return Color.FromHex("#24f351");
                case (int)Constants.EnumPieceType.RetourInvendu:
                    return Color.FromHex("#5919fc");
                case (int)Constants.EnumPieceType.StockInitial:
                    return Color.FromHex("#2b70f9");
                case (int)Constants.EnumPieceType.Transfert:
                    return Color.FromHex("#707B7C");
                case (int)Constants.EnumPieceType.TransfertRetVide:
                    return Color.FromHex("#5F6A6A");
                case (int)Constants.EnumPieceType.TransfertRetourDepot:
                    return Color.FromHex("#AAB7B8");
                case (int)Constants.EnumPieceType.AvoirClient:
                    return Color.FromHex("#34495e");
                case (int)Constants.EnumPieceType.AvoirFournisseur:
                    return Color.FromHex("#22A7F0");
                case (int)Constants.EnumPieceType.RetourAvoirFinancierFrn:
                    return Color.FromHex("#29ABE2");
                // Unlike the literal cases, these two read their hex strings from Constants, the
                // same constants ChargementTypeToColorConverter uses for these types, so both
                // converters show the same colours.
                case (int)Constants.EnumPieceType.Chargement:
                    return Color.FromHex(Constants.ChargementIconColor);
                case (int)Constants.EnumPieceType.Dechargement:
                    return Color.FromHex(Constants.DechargementIconColor);
                // Unlisted types get the colour parsed from the same hex that is returned as a
                // plain string for null.
                default:
                    return Color.FromHex("#000");
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

}
