namespace Qualatra.Core.Helpers
{
    /// <summary>
    /// Suffixes appended to a list context name to make its sort preference keys.
    /// </summary>
    public static class ConstantsKey
    {
        public const string Suffix_Sort = nameof(Suffix_Sort);
        public const string Suffix_SortField = nameof(Suffix_SortField);
    }
}
