namespace Qualatra.Views {
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AdvPhotoPage : ContentView {
        
        public AdvPhotoPage() {
            InitializeComponent();
        }
    }
}
