/*
 * An Image control with a bindable boolean Status, false by default; the constructor loads its
 * XAML half through InitializeComponent.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Qualatra.Core.Converters;

namespace Qualatra.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SynchIcon : Image
    {
        /// <summary>
        /// The OneWay default lets a bound source set Status, but changes made on the control are
        /// not written back.
        /// </summary>
        public static readonly BindableProperty StatusProperty = BindableProperty.Create(nameof(Status),
        typeof(bool), typeof(SynchIcon), default(bool), BindingMode.OneWay);


        public bool Status
        {
            get => (bool)GetValue(StatusProperty);
            set => SetValue(StatusProperty, value);
        }


        public SynchIcon()
        {
            InitializeComponent();
        }
    }
}
