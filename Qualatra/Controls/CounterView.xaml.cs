using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Qualatra.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CounterView : ContentView
    {
        /// <summary>
        /// The label binds to ItemsCount on the inherited BindingContext, not on this view.
        /// </summary>
        public CounterView()
        {
            InitializeComponent();
        }
    }
}
