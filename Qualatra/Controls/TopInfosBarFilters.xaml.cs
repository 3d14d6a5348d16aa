/*
 * A Grid-based control that takes filter state, a summary string and a command with its parameter
 * through bindable properties and hands them to its compiled XAML layout, which the constructor
 * loads. Each property is one-way, so values flow from the binding source into the control.
 */
using System.Windows.Input;
using Qualatra.Core.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Qualatra.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TopInfosBarFilters : Grid
    {
        /// <summary>
        /// Defaults to false, so the unboxing cast in the getter is valid even before anything is
        /// bound.
        /// </summary>
        public static readonly BindableProperty IsFilterAppliedProperty = BindableProperty.Create("IsFilterApplied", typeof(bool), typeof(TopInfosBarFilters), false, BindingMode.OneWay);
        public static readonly BindableProperty SummaryProperty = BindableProperty.Create("Summary", typeof(string), typeof(TopInfosBarFilters), null, BindingMode.OneWay);
        /// <summary>
        /// Both the command and its parameter default to null until bound.
        /// </summary>
        public static readonly BindableProperty ShowFiltersCommandProperty = BindableProperty.Create("ShowFiltersCommand", typeof(ICommand), typeof(TopInfosBarFilters), null, BindingMode.OneWay);
        public static readonly BindableProperty ShowFiltersCommandParameterProperty = BindableProperty.Create("ShowFiltersCommandParameter", typeof(object), typeof(TopInfosBarFilters), null, BindingMode.OneWay);

        public TopInfosBarFilters()
        {
            // Builds the XAML-defined children, so it must run before those children are used.
            InitializeComponent();
        }

        /// <summary>
        /// Each wrapper reads and writes through the bindable property, so code and bindings share
        /// one stored value.
        /// </summary>
        public bool IsFilterApplied { get => (bool)GetValue(IsFilterAppliedProperty); set => SetValue(IsFilterAppliedProperty, value); }
        public string Summary { get => (string)GetValue(SummaryProperty); set => SetValue(SummaryProperty, value); }
        public ICommand ShowFiltersCommand { get => (ICommand)GetValue(ShowFiltersCommandProperty); set => SetValue(ShowFiltersCommandProperty, value); }
        public object ShowFiltersCommandParameter { get => GetValue(ShowFiltersCommandParameterProperty); set => SetValue(ShowFiltersCommandParameterProperty, value); }
    }
}
