/*
 * Static helpers used across the licensing code for byte, string, XML, reflection and diagnostic
 * work. Hex and Base64 conversion, reversed-order byte I/O, a repeating-key XOR and hashing turn
 * binary data into text and back. XML extension methods read optional child elements and
 * attributes, returning null instead of throwing when they are missing. The Describe and
 * ToExceptionReport methods build ObjectNode trees for diagnostic reports, and they skip fields
 * that cannot be read rather than failing. The class holds no state, so its methods can be called
 * in any order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;

namespace App.Licensing
{
	internal static class UtilityHelpers
	{
		/// <summary>
		/// Each byte becomes two characters, high nibble first, so 0xAF gives "af", or "AF" when
		/// upper is set. A null array yields an empty string rather than null.
		/// </summary>
		internal static string ToHexString(byte[] data, bool upper)
		{
			bool flag = data != null;
			bool flag2 = flag;
			string result;
			if (flag2)
			{
				char[] array = new char[data.Length * 2];
				int i = 0;
				int num = 0;
				while (i < data.Length)
				{
					byte b = data[i];
					array[num++] = UtilityHelpers.ConvertToChar((int)(b >> 4), upper);
					array[num++] = UtilityHelpers.ConvertToChar((int)(b & 15), upper);
					i++;
				}
				result = new string(array);
			}
			else
			{
				result = string.Empty;
			}
			return result;
		}

		/// <summary>
		/// Expects a value from 0 to 15. Digits map from '0' (48), and 10 to 15 map onto 'A' (65)
		/// or 'a' (97), so 11 with upper set gives 66, which is 'B'.
		/// </summary>
		private static char ConvertToChar(int val, bool upper)
		{
			bool flag = val >= 0 && val <= 9;
			bool flag2 = flag;
			char result;
			if (flag2)
			{
				result = (char)(val + 48);
			}
			else
			{
				result = (char)(val - 10 + (upper ? 65 : 97));
			}
			return result;
		}

		/// <summary>
		/// Reverses ToHexString and accepts either letter case. It returns null for an odd-length
		/// string, any non-hex character, or a null string, because the NullReferenceException from
		/// Length is caught.
		/// </summary>
		internal static byte[] FromHexString(string str)
		{
			byte[] result;
			try
			{
				bool flag = str.Length % 2 != 0;
				bool flag2 = flag;
				if (flag2)
				{
					result = null;
				}
				else
				{
					byte[] array = new byte[str.Length / 2];
					int i = 0;
					while (i < str.Length)
					{
						int num = UtilityHelpers.ConvertToByte(str[i]);
						if (num < 0)
						{
							return null;
						}
						int num2 = UtilityHelpers.ConvertToByte(str[i + 1]);
						if (num2 < 0)
						{
							return null;
						}
						// Two characters make one byte, so "1F" gives 1 << 4 | 15 = 31.
						array[i / 2] = (byte)(num << 4 | num2);
						i += 2;
					}
					result = array;
				}
			}
			catch
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Returns the nibble value for '0'-'9', 'a'-'f' or 'A'-'F', and -1 for anything else,
		/// which FromHexString treats as a failure.
		/// </summary>
		private static int ConvertToByte(char c)
		{
			int num = 48;
			bool flag = num <= (int)c;
			bool flag2 = flag && (int)c <= 57;
			bool flag3 = flag2;
			int result;
			if (flag3)
			{
				result = (int)c - 48;
			}
			else
			{
				int num2 = 97;
				bool flag4 = num2 <= (int)c;
				bool flag5 = flag4 && (int)c <= 102;
				bool flag6 = flag5;
				if (flag6)
				{
					result = 10 + ((int)c - 97);
				}
				else
				{
					bool flag7 = 65 <= (int)c;
					bool flag8 = flag7 && (int)c <= 70;
					bool flag9 = flag8;
					if (flag9)
					{
						result = 10 + ((int)c - 65);
					}
					else
					{
						result = -1;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Throws if the stream ends before count bytes, so a short read never yields a partial
		/// value. The bytes come back in reverse of their stored order, matching what WriteBytes
		/// stores.
		/// </summary>
		public static byte[] ReadReversedBytes(BinaryReader reader, int count)
		{
			byte[] array = reader.ReadBytes(count);
			bool flag = array.Length != count;
			bool flag2 = flag;
			if (flag2)
			{
				throw new InvalidOperationException("The binary reader did not contain enough data!");
			}
			Array.Reverse<byte>(array);
			return array;
		}

		public static void WriteBytes(BinaryWriter writer, byte[] data)
		{
			// The copy leaves the caller's array unreversed.
			byte[] array = (byte[])data.Clone();
			Array.Reverse<byte>(array);
			writer.Write(array);
		}

		/// <summary>
		/// The key repeats cyclically from the start of the span. With a key of length 3 and a
		/// count of 5, key bytes 0, 1, 2, 0, 1 are applied. An empty key throws
		/// DivideByZeroException once count is above zero.
		/// </summary>
		public static void XorInPlace(byte[] data, byte[] key, int offset, int count)
		{
			int keyLength = key.Length;
			for (int i = 0; i < count; i++)
			{
				data[i + offset] ^= key[i % keyLength];
			}
		}

		public static byte[] CreateRandomBytes(int length)
		{
			byte[] array = new byte[length];
			new RandomSource().NextBytes(array);
			return array;
		}

		public static bool IsNullOrEmptyBytes(byte[] data)
		{
			bool flag;
			if (data != null)
			{
				flag = false;
			}
			else
			{
				flag = true;
			}
			bool flag2 = flag;
			return flag2 || data.Length == 0;
		}

		/// <summary>
		/// Generic extension form of IsNullOrEmptyBytes that works on any array type.
		/// </summary>
		public static bool IsNullOrEmpty<T>(this T[] data)
		{
			bool flag;
			if (data != null)
			{
				flag = false;
			}
			else
			{
				flag = true;
			}
			bool flag2 = flag;
			return flag2 || data.Length == 0;
		}

		/// <summary>
		/// A null or empty pattern list counts as a match for every value. Each pattern is tried
		/// first as an exact string under the given comparison, then as a PatternMatcher when
		/// PatternMatcher.aho accepts it. Any comparison other than Ordinal makes the matcher
		/// ignore case.
		/// </summary>
		public static bool ContainsMatch(List<string> patterns, string value, StringComparison comparison)
		{
			if (patterns == null || patterns.Count == 0)
			{
				return true;
			}
			foreach (string text in patterns)
			{
				Regex regex = null;
				if (PatternMatcher.aho(text))
				{
					if (comparison == StringComparison.Ordinal)
					{
						regex = new PatternMatcher(text);
					}
					else
					{
						regex = new PatternMatcher(text, RegexOptions.IgnoreCase);
					}
				}
				if (string.Equals(text, value, comparison))
				{
					return true;
				}
				if (regex != null && regex.IsMatch(value))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Null and empty strings share one fixed result. For each character, the XOR mixes the
		/// character shifted left with its right shift XORed by a constant, because ^ binds tighter
		/// than |.
		/// </summary>
		public static int ComputeHash(string target)
		{
			if (string.IsNullOrEmpty(target))
			{
				return 19218983;
			}
			int num = 0;
			int shift = 0;
			for (int i = 0; i < target.Length; i++)
			{
				int c = target[i];
				num ^= c << shift | c >> shift ^ 1160882098;
				// The shift cycles from 0 to 31, so it restarts at 0 on the 33rd character.
				shift = (shift + 1) % 32;
			}
			return num;
		}

		public static Guid CreateGuid(string text)
		{
			// The generator is seeded with the string's hash code and then fed its UTF-8 bytes.
			GuidGenerator digester = new GuidGenerator(text.GetHashCode());
			byte[] bytes = Encoding.UTF8.GetBytes(text);
			digester.ComputeHash(bytes, 0, bytes.Length);
			return digester.ToGuid();
		}

		/// <summary>
		/// Returns true for null, empty or all-whitespace text, and false as soon as one
		/// non-whitespace character is found.
		/// </summary>
		public static bool ContainsWhitespace(string text)
		{
			if (text == null)
			{
				return true;
			}
			for (int i = 0; i < text.Length; i++)
			{
				if (!char.IsWhiteSpace(text[i]))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// The result can be up to maxLength + 3 characters long because "..." is appended after
		/// cutting. Null passes through unchanged.
		/// </summary>
		public static string TruncateTrimmed(string exceptionMessage, int maxLength)
		{
			bool flag = exceptionMessage != null;
			bool flag2 = flag;
			if (flag2)
			{
				exceptionMessage = exceptionMessage.Trim();
				bool flag3 = exceptionMessage.Length > maxLength;
				bool flag4 = flag3;
				if (flag4)
				{
					exceptionMessage = exceptionMessage.Substring(0, maxLength) + "...";
				}
			}
			return exceptionMessage;
		}

		public static string SanitizeFileName(string name)
		{
			char[] invalidFileNameChars = Path.GetInvalidFileNameChars();
			// Each run of invalid characters collapses into one underscore, and invalid characters
			// at either end disappear. "a<>b." splits into "a" and "b.", joins to "a_b." and loses
			// the trailing dot to give "a_b".
			return string.Join("_", name.Split(invalidFileNameChars, StringSplitOptions.RemoveEmptyEntries)).TrimEnd(new char[]
			{
				'.'
			});
		}

		internal static object CreateInstance(Type type)
		{
			// Null args makes Activator use the parameterless constructor.
			return UtilityHelpers.CreateInstanceWithArgs(type, null);
		}

		internal static object CreateInstanceWithArgs(Type type, object[] args)
		{
			bool flag = type == null;
			bool flag2 = flag;
			if (flag2)
			{
				throw new ArgumentNullException("type");
			}
			return Activator.CreateInstance(type, args);
		}

		internal static Attribute GetAttribute(Type type, Type attributeType, bool inherit = false)
		{
			return Attribute.GetCustomAttribute(type, attributeType, inherit);
		}

		internal static byte[] GetAssemblyPublicKey(Type type)
		{
			bool flag = type == null;
			bool flag2 = flag;
			if (flag2)
			{
				throw new ArgumentNullException("type");
			}
			return UtilityHelpers.GetPublicKey2(type.Assembly);
		}

		/// <summary>
		/// A key is returned only if it has at least 160 bytes, so an assembly without a
		/// strong-name key, or with a shorter one, gives null.
		/// </summary>
		internal static byte[] GetPublicKey2(Assembly assembly)
		{
			bool flag = assembly != null;
			bool flag2 = !flag;
			if (flag2)
			{
				throw new ArgumentNullException("assembly");
			}
			byte[] publicKey = assembly.GetName().GetPublicKey();
			bool flag3 = UtilityHelpers.IsOk(publicKey);
			return flag3 ? publicKey : null;
		}

		private static bool IsOk(byte[] key)
		{
			return (key != null) && key.Length >= 160;
		}

		/// <summary>
		/// The lookup is for a child element despite the parameter name. A missing element yields
		/// null, while an empty element yields an empty string.
		/// </summary>
		public static string GetElementValue(this XElement element, string attributeName)
		{
			XElement xelement = element.Element(attributeName);
			bool flag;
			if (xelement != null)
			{
				flag = true;
			}
			else
			{
				flag = false;
			}
			bool flag2 = flag;
			bool flag3 = flag2;
			string result;
			if (flag3)
			{
				result = xelement.Value;
			}
			else
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Invalid Base64 content throws FormatException from ParseBase64Value. Only a missing
		/// element yields null.
		/// </summary>
		public static byte[] GetElementBytes(this XElement element, string attributeName)
		{
			XElement xelement = element.Element(attributeName);
			bool flag;
			if (xelement != null)
			{
				flag = true;
			}
			else
			{
				flag = false;
			}
			bool flag2 = flag;
			bool flag3 = flag2;
			byte[] result;
			if (flag3)
			{
				result = xelement.ParseBase64Value();
			}
			else
			{
				result = null;
			}
			return result;
		}

		public static byte[] ParseBase64Value(this XElement element)
		{
			string value = element.Value;
			bool flag;
			if (value != null)
			{
				flag = true;
			}
			else
			{
				flag = false;
			}
			bool flag2 = flag;
			bool flag3 = flag2;
			byte[] result;
			if (flag3)
			{
				result = Convert.FromBase64String(value);
			}
			else
			{
				result = null;
			}
			return result;
		}

		public static string GetAttributeValue(this XElement element, string attributeName)
		{
			XAttribute xattribute = element.Attribute(attributeName);
			bool flag;
			if (xattribute != null)
			{
				flag = true;
			}
			else
			{
				flag = false;
			}
			bool flag2 = flag;
			bool flag3 = flag2;
			string result;
			if (flag3)
			{
				result = xattribute.Value;
			}
			else
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// A missing attribute and text that XmlConvert cannot parse as Int32 both yield null.
		/// </summary>
		public static int? GetNullableIntAttribute(this XElement element, string attributeName)
		{
			XAttribute xattribute = element.Attribute(attributeName);
			try
			{
				if (xattribute != null)
				{
					return new int?(XmlConvert.ToInt32(xattribute.Value));
				}
			}
			catch (Exception)
			{
			}
			return null;
		}

		public static DateTime? GetNullableDateAttribute(this XElement element, string attributeName)
		{
			XAttribute xattribute = element.Attribute(attributeName);
			try
			{
				if (xattribute != null)
				{
					// RoundtripKind keeps the kind the text implies: a trailing Z gives Utc, an
					// offset gives a Local time, and no suffix gives Unspecified. Parse failures
					// return null.
					return new DateTime?(DateTime.Parse(xattribute.Value, null, DateTimeStyles.RoundtripKind));
				}
			}
			catch (Exception)
			{
			}
			return null;
		}

		public static string ToXmlDateString(DateTime value)
		{
			// The format string is fetched from the resource strings by number and decoded on
			// every call.
			return XmlConvert.ToString(value, StringDecryptor.Decrypt(ResourceStrings.GetString(11354), 63164));
		}

		/// <summary>
		/// Inner exceptions are flattened into one list, outermost first. If A wraps B, which wraps
		/// C, A's report lists B and C side by side, because the recursive calls pass false and so
		/// add no nested lists.
		/// </summary>
		public static ObjectNode ToExceptionReport(Exception exception, bool includeInnerExceptions = true, bool includeCallStack = true)
		{
			ObjectNode exceptionDetails = new ObjectNode();
			exceptionDetails.AddEntry("Message", exception.Message);
			exceptionDetails.AddEntry("TypeName", exception.GetType().FullName);
			exceptionDetails.AddEntry("Source", exception.Source);
			bool flag = includeCallStack;
			bool flag2 = flag;
			if (flag2)
			{
				exceptionDetails.AddEntry("CallStack", UtilityHelpers.SplitCallStack(exception.StackTrace));
			}
			bool flag3 = includeInnerExceptions;
			bool flag4 = flag3 && exception.InnerException != null;
			bool flag5 = flag4;
			if (flag5)
			{
				List<JsonNode> list = new List<JsonNode>();
				for (Exception innerException = exception.InnerException; innerException != null; innerException = innerException.InnerException)
				{
					list.Add(UtilityHelpers.ToExceptionReport(innerException, false, true));
				}
				exceptionDetails.AddEntry("InnerExceptions", list.ToArray());
			}
			return exceptionDetails;
		}

		private static string[] SplitCallStack(string stackTrace)
		{
			bool flag = string.IsNullOrEmpty(stackTrace);
			bool flag2 = flag;
			string[] result;
			if (flag2)
			{
				result = null;
			}
			else
			{
				// Splitting on "\r" and "\n" separately, with empty entries removed, keeps CRLF
				// line ends from producing blank frames.
				result = stackTrace.Split(new string[]
				{
					"\r",
					"\n"
				}, StringSplitOptions.RemoveEmptyEntries);
			}
			return result;
		}

		/// <summary>
		/// Assembly.Location is empty for assemblies loaded from memory, and then FileVersion is
		/// left out. A failed version lookup is also ignored.
		/// </summary>
		public static ObjectNode DescribeAssembly(Assembly assembly)
		{
			ObjectNode exceptionDetails = new ObjectNode();
			exceptionDetails.AddEntry("FullName", assembly.FullName);
			string location = assembly.Location;
			bool flag3 = !string.IsNullOrEmpty(location);
			bool flag4 = flag3;
			if (flag4)
			{
				try
				{
					FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(location);
					exceptionDetails.AddIfNotEmpty("FileVersion", versionInfo.FileVersion);
				}
				catch (Exception)
				{
				}
			}
			exceptionDetails.AddEntry("IsFullyTrusted", assembly.IsFullyTrusted);
			return exceptionDetails;
		}

		public static ObjectNode DescribeProcess(Process process, bool includeModules = false)
		{
			ObjectNode exceptionDetails = new ObjectNode();
			exceptionDetails.AddEntry("Id", process.Id);
			exceptionDetails.AddEntry("SessionId", process.SessionId);
			exceptionDetails.AddIfNotEmpty("Name", process.ProcessName);
			if (process.MainModule != null)
			{
				ProcessModule mainModule = process.MainModule;
				exceptionDetails.AddIfNotEmpty("FileName", mainModule.FileName);
				FileVersionInfo fileVersionInfo = mainModule.FileVersionInfo;
				exceptionDetails.AddIfNotEmpty("FileVersion", (fileVersionInfo != null) ? fileVersionInfo.FileVersion : null);
			}
			if (process.StartInfo != null)
			{
				ProcessStartInfo startInfo = process.StartInfo;
				exceptionDetails.AddIfNotEmpty("Arguments", startInfo.Arguments);
				exceptionDetails.AddIfNotEmpty("User", startInfo.UserName);
				exceptionDetails.AddIfNotEmpty("WorkingDirectory", startInfo.WorkingDirectory);
			}
			exceptionDetails.AddIfNotEmpty("WindowTitle", process.MainWindowTitle);
			exceptionDetails.AddEntry("Responding", process.Responding);
			exceptionDetails.AddEntry("HandleCount", process.HandleCount);
			exceptionDetails.AddEntry("Threads", process.Threads.Count);
			exceptionDetails.AddEntry("BasePriority", process.BasePriority);
			// These properties can throw when the process belongs to another user or has exited. A
			// failure stops the rest of this block, but the memory figures below are still
			// recorded.
			try
			{
				exceptionDetails.AddEntry("PriorityClass", process.PriorityClass);
				exceptionDetails.AddEntry("StartTime", process.StartTime);
				exceptionDetails.AddEntry("HasExited", process.HasExited);
				if (process.HasExited)
				{
					exceptionDetails.AddEntry("ExitCode", process.ExitCode);
					exceptionDetails.AddEntry("ExitTime", process.ExitTime);
				}
				exceptionDetails.AddEntry("TotalProcessorTime", process.TotalProcessorTime);
				exceptionDetails.AddEntry("UserProcessorTime", process.UserProcessorTime);
			}
			catch (Exception)
			{
			}
			exceptionDetails.AddEntry("PrivateMemorySize64", process.PrivateMemorySize64);
			exceptionDetails.AddEntry("WorkingSet64", process.WorkingSet64);
			exceptionDetails.AddEntry("PeakWorkingSet64", process.PeakWorkingSet64);
			exceptionDetails.AddEntry("PagedMemorySize64", process.PagedMemorySize64);
			exceptionDetails.AddEntry("PeakPagedMemorySize64", process.PeakPagedMemorySize64);
			exceptionDetails.AddEntry("VirtualMemorySize64", process.VirtualMemorySize64);
			exceptionDetails.AddEntry("PeakVirtualMemorySize64", process.PeakVirtualMemorySize64);
			// The main module is already described above, so it is skipped here. A module that
			// cannot be read is dropped instead of aborting the list.
			if (includeModules && process.Modules != null)
			{
				ProcessModuleCollection modules = process.Modules;
				List<JsonNode> list = new List<JsonNode>();
				for (int i = 0; i < modules.Count; i++)
				{
					ProcessModule processModule = modules[i];
					try
					{
						if (processModule != process.MainModule)
						{
							list.Add(UtilityHelpers.DescribeModule(processModule));
						}
					}
					catch
					{
					}
				}
				exceptionDetails.AddEntry("Modules", list);
			}
			return exceptionDetails;
		}

		public static ObjectNode DescribeModule(ProcessModule module)
		{
			ObjectNode exceptionDetails = new ObjectNode();
			exceptionDetails.AddEntry("FileName", module.FileName);
			ObjectNode exceptionDetails2 = exceptionDetails;
			string key = "FileVersion";
			FileVersionInfo fileVersionInfo = module.FileVersionInfo;
			exceptionDetails2.AddIfNotEmpty(key, (fileVersionInfo != null) ? fileVersionInfo.FileVersion : null);
			// The address is padded to 16 uppercase hex digits, so 0x1000 is written as
			// "0x0000000000001000".
			exceptionDetails.AddIfNotEmpty("BaseAddress", "0x" + module.BaseAddress.ToString("X16"));
			return exceptionDetails;
		}

		/// <summary>
		/// Takes the 10 digest bytes at offsets 22 to 31. This needs a digest of at least 32 bytes,
		/// or Array.Copy throws ArgumentException.
		/// </summary>
		public static byte[] ComputeShortHash(string data)
		{
			byte[] array = UtilityHelpers.ComputeHashBytes(data);
			byte[] array2 = new byte[10];
			Array.Copy(array, 22, array2, 0, array2.Length);
			return array2;
		}

		public static byte[] ComputeHashBytes(string data)
		{
			// The output buffer is sized from the hasher. The UTF-8 bytes are fed in one
			// BlockUpdate, and DoFinal then writes the digest from offset 0.
			IncrementalHasher hasher = new IncrementalHasher();
			byte[] array = new byte[hasher.GetDigestSize()];
			byte[] bytes = Encoding.UTF8.GetBytes(data);
			hasher.BlockUpdate(bytes, 0, bytes.Length);
			hasher.DoFinal(array, 0);
			return array;
		}

		/// <summary>
		/// Gives the same text as ToHexString(data, true), but throws on null instead of returning
		/// an empty string.
		/// </summary>
		public static string ToFormattedString(byte[] data)
		{
			StringBuilder stringBuilder = new StringBuilder();
			for (int i = 0; i < data.Length; i++)
			{
				stringBuilder.Append(data[i].ToString("X2"));
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Null and empty parts are skipped. Slashes are trimmed on both sides of each join so
		/// exactly one separates them, so a base ending in "a/" plus "/b" gives "a/b".
		/// </summary>
		public static Uri CombineUri(Uri url, params string[] parts)
		{
			string text = url.AbsoluteUri;
			foreach (string part in parts)
			{
				if (!string.IsNullOrEmpty(part))
				{
					text = string.Format("{0}/{1}", text.TrimEnd(new char[]
					{
						'/'
					}), part.TrimStart(new char[]
					{
						'/'
					}));
				}
			}
			return new Uri(text);
		}
	}
}
