using Xamarin.Forms;

namespace Qualatra.Controls
{
    /// <summary>
    /// Shows the summary of the filters applied to a list.
    /// </summary>
    public class FilterSummaryView : Label
    {
        public static readonly BindableProperty SummaryProperty = BindableProperty.Create(nameof(Summary), typeof(string), typeof(FilterSummaryView), null,
            propertyChanged: (b, o, n) => ((Label)b).Text = (string)n);

        public string Summary { get => (string)GetValue(SummaryProperty); set => SetValue(SummaryProperty, value); }
    }
}
