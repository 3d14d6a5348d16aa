/*
 * HasValue is true only for a string that isn't null, empty or all whitespace and has at least
 * minimumLength characters, whitespace counted.
 */
namespace Qualatra.Core.Extensions
{
	public static class SystemExtensions
    {
        public static bool HasValue(this string source, int minimumLength = 1)
        {
            return !string.IsNullOrWhiteSpace(source) && source.Length >= minimumLength;
        }
    }
}
