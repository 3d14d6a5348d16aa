/*
 * Printer text-style flags, each a distinct bit so they can be OR-combined, plus barcode
 * symbologies numbered from zero.
 */
namespace Qualatra.Core.Helpers
{
	public class PrintingConstants
	{
		public enum PrintingStyle
		{
			Underline = 1,
			Reverse = 2,
			Updown = 4,
			Bold = 8,
			DoubleHeight = 0x10,
			DoubleWidth = 0x20,
			DeleteLine = 0x40,
			ThickUnderline = 0x80
		}

		public enum BarcodeType
		{
			upc_a = 0,
			upc_e,
			ean13,
			ean8,
			code39,
			i25,
			codebar,
			code93,
			code128,
			code11,
			msi
		}
	}
}
