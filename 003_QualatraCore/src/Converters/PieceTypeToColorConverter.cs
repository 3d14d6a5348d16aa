using System;
using System.Globalization;
using Qualatra.Core.Helpers;
using Xamarin.Forms;

namespace Qualatra.Core.Converters
{
    /// <summary>
    /// Colors a document by its int type so each kind is easy to tell apart in lists.
    /// </summary>
    public class PieceTypeToColorConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null returns a hex string, while every other path returns a Color.
            if (value == null)
                return "#000";

            // A value that is not a boxed int throws an invalid cast here.
            var type = (int)value;
            switch (type)
            {
                case (int)Constants.EPieceType.Vente:
                    return Color.FromHex("#16a085");
                case (int)Constants.EPieceType.Achat:
                    return Color.FromHex("#27ae60");
                case (int)Constants.EPieceType.BonCommandeClient:
                    return Color.FromHex("#2980b9");
                case (int)Constants.EPieceType.BonCommandeFrn:
                    return Color.FromHex("#8e44ad");
                case (int)Constants.EPieceType.BonDeRetour:
                    return Color.FromHex("#8F00FF");
                case (int)Constants.EPieceType.BonDeRetourFrn:
                    return Color.FromHex("#24f351");
                case (int)Constants.EPieceType.RetourInvendu:
                    return Color.FromHex("#5919fc");
                case (int)Constants.EPieceType.StockInitial:
                    return Color.FromHex("#2b70f9");
                case (int)Constants.EPieceType.Transfert:
                    return Color.FromHex("#707B7C");
                case (int)Constants.EPieceType.TransfertRetVide:
                    return Color.FromHex("#5F6A6A");
                case (int)Constants.EPieceType.TransfertRetourDepot:
                    return Color.FromHex("#AAB7B8");
                case (int)Constants.EPieceType.RetourAvoirFinancier:
                    return Color.FromHex("#34495e");
                case (int)Constants.EPieceType.AvoirFinancierFrn:
                    return Color.FromHex("#22A7F0");
                case (int)Constants.EPieceType.RetourAvoirFinancierFrn:
                    return Color.FromHex("#29ABE2");
                case (int)Constants.EPieceType.Chargement:
                    // Loading and unloading share their colors with the loading converter, so both
                    // screens match.
                    return Color.FromHex(Constants.ChargementIconColor);
                case (int)Constants.EPieceType.Dechargement:
                    return Color.FromHex(Constants.DechargementIconColor);
                // Unlisted types fall back to black.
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
