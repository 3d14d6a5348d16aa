/*
 * Header view built from compiled XAML that holds an integer item count as a bindable property, so
 * a page can bind a count into it.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Qualatra.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PieceListHeaderView : ContentView
    {
        public PieceListHeaderView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Defaults to 0 and binds two-way unless a binding sets its own mode, so changes made here
        /// can flow back to the source.
        /// </summary>
        public static readonly BindableProperty ItemsCountProperty = BindableProperty.Create(nameof(ItemsCount), typeof(int), typeof(PieceListHeaderView), default(int), BindingMode.TwoWay);
        public int ItemsCount
        {
            get { return (int)GetValue(ItemsCountProperty); }
            set { SetValue(ItemsCountProperty, value); }
        }
    }
}
