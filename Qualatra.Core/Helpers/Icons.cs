namespace Qualatra.Core.Helpers
{
    /// <summary>
    /// Icon names for the filter lists; the icon font is not in the repository, so each holds its own name.
    /// </summary>
    public static class Icons
    {
        public const string CalendarCheckOutline = nameof(CalendarCheckOutline);
        public const string CalendarRemoveOutline = nameof(CalendarRemoveOutline);
        public const string CarMultipleBicolor = nameof(CarMultipleBicolor);
        public const string LabelVariantOutline = nameof(LabelVariantOutline);
    }
}
