/*
 * Value converters that turn stored type codes into colours, titles, short labels and glyphs. The
 * payment and tiers converters read an int code and switch on Constants enum values; the piece
 * converters read a PieceType and use its Id, IsEntree or Label. Unknown, null or mistyped values
 * fall back to Color.Default or null. ConvertBack always throws NotSupportedException, so these
 * converters only work in one-way bindings.
 */
using System;
using System.Globalization;
using Qualatra.Core.Entities;
using Qualatra.Core.Helpers;
using Xamarin.Forms;

namespace Qualatra.Converters
{
    /// <summary>
    /// Colour of a customer/supplier type (Tiers.Type, Visite.Type).
    /// </summary>
    public class TiersTypeToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // value as int? is null for anything that is not a boxed int, such as a string or a
            // boxed enum, and ?? 0 turns that into 0, which reaches default unless an enum member
            // equals 0.
            switch (value as int? ?? 0)
            {
                // The colours are parsed from hex strings in Constants on every call.
                case (int)Constants.TiersTypeEnum.Clis: return Color.FromHex(Constants.ClientTextIconColor);
                case (int)Constants.TiersTypeEnum.Frns: return Color.FromHex(Constants.FournisseurTextIconColor);
                case (int)Constants.TiersTypeEnum.ClisFrns: return Color.FromHex(Constants.CliFrnsTextIconColor);
                default: return Color.Default;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    /// <summary>
    /// Colour of a payment type (Transact.Type): received or paid.
    /// </summary>
    public class TransactionTypeToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The int fallback is the same as in the tiers converter: a missing or non-int value
            // becomes 0.
            switch (value as int? ?? 0)
            {
                case (int)Constants.TransactType.Enc: return Color.FromHex(Constants.EncTextIconColor);
                case (int)Constants.TransactType.Dec: return Color.FromHex(Constants.DecTextIconColor);
                default: return Color.Default;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    /// <summary>
    /// Title of a payment type (Transact.Type).
    /// </summary>
    public class TransactionTypeToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value as int? ?? 0)
            {
                case (int)Constants.TransactType.Enc: return Constants.TitleEnc;
                case (int)Constants.TransactType.Dec: return Constants.TitleDec;
                // An unknown type gives null, so the bound text has no value.
                default: return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    /// <summary>
    /// Colour of a loading document's type (Piece.Type): loading or unloading.
    /// </summary>
    public class TypeToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // (value as PieceType)?.Id is null for a null or non-PieceType value, which matches no
            // case and gives Color.Default.
            switch ((value as PieceType)?.Id)
            {
                case (int)Constants.EnumPieceType.Chargement: return Color.FromHex(Constants.ChargementIconColor);
                case (int)Constants.EnumPieceType.Dechargement: return Color.FromHex(Constants.DechargementIconColor);
                default: return Color.Default;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    /// <summary>
    /// Short label of a loading document's type (Piece.Type).
    /// </summary>
    public class TypeToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null handling is the same as in TypeToColorConverter: no PieceType leads to null
            // text.
            switch ((value as PieceType)?.Id)
            {
                case (int)Constants.EnumPieceType.Chargement: return Constants.ChargementAbrLabel;
                case (int)Constants.EnumPieceType.Dechargement: return Constants.DechargementAbrLabel;
                default: return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    /// <summary>
    /// Glyph of a document type's stock direction (Piece.Type): in or out.
    /// </summary>
    public class OperationToGlyphConverter : IValueConverter
    {
        /// <summary>
        /// Only IsEntree is read: an entering type shows ARROW_DOWN and any other type shows
        /// ARROW_UP, while a value that is not a PieceType gives null.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is PieceType t ? (t.IsEntree ? Icon.ARROW_DOWN : Icon.ARROW_UP) : null;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    /// <summary>
    /// Title of a document row: its type's label and its number.
    /// </summary>
    public class ItemToTitleConverter : IValueConverter
    {
        /// <summary>
        /// A missing Type leaves only a leading space and the id: Id 12 with no Type gives " 12",
        /// while Label "X" gives "X 12".
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is Piece p ? $"{p.Type?.Label} {p.Id}" : null;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
