/*
 * Content view whose markup is compiled at build time; it exposes one integer as a bindable
 * property, which starts at 0.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Qualatra.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChrgListHeader : ContentView
    {
        /// <summary>
        /// Defaults to TwoWay, so a binding made without a mode also writes values set on the view
        /// back to its source.
        /// </summary>
        public static readonly BindableProperty ItemsCountProperty =
            BindableProperty.Create(
                propertyName: "ItemsCount",
                returnType: typeof(int),
                declaringType: typeof(ChrgListHeader),
                defaultValue: 0,
                defaultBindingMode: BindingMode.TwoWay);

        public int ItemsCount
        {
            get => (int)GetValue(ItemsCountProperty);
            set => SetValue(ItemsCountProperty, value);
        }

        public ChrgListHeader()
        {
            InitializeComponent();
        }
    }
}
