// Stand-in for Xamarin.Forms.Visual.Material (Android renderers) and Xamarin.Google.Android.Material (TextInputLayout).
// The renderer compiles and is never drawn.
using Android.Content;
using Google.Android.Material.TextField;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms.Material.Android
{
    public class MaterialDatePickerRenderer
    {
        private readonly Context context;

        public MaterialDatePickerRenderer(Context context) { this.context = context; }

        public DatePicker Element { get; }

        protected virtual MaterialPickerTextInputLayout CreateNativeControl() => new MaterialPickerTextInputLayout(context);

        /// <summary>
        /// Empty in this stub; the Xamarin.Forms Material renderer builds and updates its native
        /// control when the element changes.
        /// </summary>
        protected virtual void OnElementChanged(ElementChangedEventArgs<DatePicker> e) { }
    }

    public class MaterialPickerTextInputLayout : TextInputLayout
    {
        public MaterialPickerTextInputLayout(Context context) : base(context) { }
    }
}

namespace Google.Android.Material.TextField
{
    public class TextInputLayout
    {
        public TextInputLayout(Context context) { }

        public bool HintEnabled { get; set; }
        public string Hint { get; set; }
    }
}
