/*
 * Converts integers to and from text in a radix equal to the digit alphabet's length, where each
 * character's index in the alphabet is its digit value; the signed methods cast to and from the
 * unsigned ones.
 */
using System;
using System.Text;
namespace App.Licensing
{
	internal static class BaseConverter
	{
		public static string ToBaseString(int value, string digits)
		{
			return BaseConverter.ToBaseStringUnsigned((ulong)value, digits);
		}
		public static string ToBaseStringUnsigned(ulong value, string digits)
		{
			ulong radix = (ulong)digits.Length;
			StringBuilder stringBuilder = new StringBuilder();
			// A do-while makes zero still produce one digit, digits[0]; for value 10 and digits
			// "01" the remainders 0, 1, 0, 1 are prepended to give "1010".
			do
			{
				ulong remainder = value % radix;
				stringBuilder.Insert(0, digits[(int)remainder].ToString());
				value = (value - remainder) / radix;
			}
			while (value > 0ul);
			return stringBuilder.ToString();
		}
		public static bool TryParseBase(string text, string digits, out int value)
		{
			value = 0;
			ulong result;
			if (!BaseConverter.TryParseBaseUnsigned(text, digits, out result))
			{
				return false;
			}
			value = (int)result;
			return true;
		}
		public static bool TryParseBaseUnsigned(string text, string digits, out ulong value)
		{
			ulong radix = (ulong)digits.Length;
			value = 0ul;
			// Digits accumulate most significant first; empty text succeeds with 0, while an
			// unknown character or a value past ulong.MaxValue returns false.
			for (int i = 0; i < text.Length; i++)
			{
				int digit = digits.IndexOf(text[i]);
				if (digit < 0)
				{
					return false;
				}
				try
				{
					value = checked(value * radix);
					value = checked(value + (uint)digit);
				}
				catch (OverflowException)
				{
					return false;
				}
			}
			return true;
		}
	}
}
