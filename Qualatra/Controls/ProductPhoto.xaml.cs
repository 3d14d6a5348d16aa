/*
 * Image control built on the FFImageLoading cached image, whose compiled XAML is loaded in the
 * constructor, adding a string photo source that pages can bind as a property.
 */
using FFImageLoading.Transformations;


using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Qualatra.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductPhoto : FFImageLoading.Forms.CachedImage
    {
        public ProductPhoto()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Defaults to null and binds two-way unless a binding sets its own mode.
        /// </summary>
        public static readonly BindableProperty PhotoSourceProperty = BindableProperty.Create(nameof(PhotoSource), typeof(string), typeof(ProductPhoto), default(string), BindingMode.TwoWay);
        public string PhotoSource
        {
            get { return (string)GetValue(PhotoSourceProperty); }
            set { SetValue(PhotoSourceProperty, value); }
        }

    }
}
