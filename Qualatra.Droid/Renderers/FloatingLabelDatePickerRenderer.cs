/*
 * Shows the Title of a Forms date picker as the floating hint of the Material text input layout.
 * The renderer keeps the native layout it creates, so that OnElementChanged, and UpdateTitle when
 * called later, can set the hint on it.
 */
using Android.Content;
using Google.Android.Material.TextField;
using Xamarin.Forms;
using Xamarin.Forms.Material.Android;
using Xamarin.Forms.Platform.Android;
using Qualatra.Renderers;

namespace Qualatra.Droid.Renderers
{
    public class FloatingLabelDatePickerRenderer : MaterialDatePickerRenderer
    {
        /// <summary>
        /// Null until CreateNativeControl runs; UpdateHint dereferences it, so any call before then
        /// throws.
        /// </summary>
        MaterialPickerTextInputLayout _materialPickerTextInputLayout;
        public FloatingLabelDatePickerRenderer(Context context) : base(context)
        {
        }

        protected override MaterialPickerTextInputLayout CreateNativeControl()
        {
            _materialPickerTextInputLayout = base.CreateNativeControl();
            return _materialPickerTextInputLayout;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<DatePicker> e)
        {
            base.OnElementChanged(e);
            if (Element is FloatingLabelDatePicker floatingLabelDatePicker)
            {
                // A blank title leaves the hint as it is.
                if (string.IsNullOrWhiteSpace(floatingLabelDatePicker.Title)) { return; }
                UpdateTitle(floatingLabelDatePicker.Title);
            }
        }

        public void UpdateTitle(string hint)
        {
            UpdateHint(Element, hint);
        }

        private void UpdateHint(VisualElement view, string hint)
        {
            // The hint is enabled only for non-blank text, and the element is measured again when
            // it is.
            _materialPickerTextInputLayout.HintEnabled = !string.IsNullOrWhiteSpace(hint);

            if (_materialPickerTextInputLayout.HintEnabled)
            {
                view?.InvalidateMeasureNonVirtual(Xamarin.Forms.Internals.InvalidationTrigger.VerticalOptionsChanged);
            }

            _materialPickerTextInputLayout.Hint = hint;
        }
    }
}
