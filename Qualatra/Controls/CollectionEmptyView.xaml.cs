/*
 * Content view with compiled markup and no code-side state; its constructor only builds the
 * markup-defined content.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Qualatra.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CollectionEmptyView : ContentView
    {
        public CollectionEmptyView()
        {
            InitializeComponent();
        }
    }
}
