/*
 * Holds a period on/off flag and a start and end date as bindable properties, so a page can bind
 * its date-filter state to this reusable view. The values live in the bindable property store, and
 * the CLR properties only wrap it.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Qualatra.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DateFilterView : ContentView
    {
        /// <summary>
        /// Two-way by default, so changes made inside the view flow back to the bound source
        /// without the binding asking for it.
        /// </summary>
        public static readonly BindableProperty IsPeriodEnabledProperty = BindableProperty.Create(nameof(IsPeriodEnabled), typeof(bool), typeof(DateFilterView), false, BindingMode.TwoWay);
        /// <summary>
        /// DateTime.Today is read once, when the static field is initialised, not each time a view
        /// is built.
        /// </summary>
        public static readonly BindableProperty StartDateProperty = BindableProperty.Create(nameof(StartDate), typeof(DateTime), typeof(DateFilterView), DateTime.Today, BindingMode.TwoWay);
        public static readonly BindableProperty EndDateProperty = BindableProperty.Create(nameof(EndDate), typeof(DateTime), typeof(DateFilterView), DateTime.Today, BindingMode.TwoWay);
        public bool IsPeriodEnabled
        {
            get => (bool)GetValue(IsPeriodEnabledProperty);
            set => SetValue(IsPeriodEnabledProperty, value);
        }
        public DateTime StartDate
        {
            get => (DateTime)GetValue(StartDateProperty);
            set => SetValue(StartDateProperty, value);
        }
        public DateTime EndDate
        {
            get => (DateTime)GetValue(EndDateProperty);
            set => SetValue(EndDateProperty, value);
        }
        public DateFilterView()
        {
            InitializeComponent();
        }
    }
}
