/*
 * Extends the Xamarin.Forms date picker with two bindable string properties, Title and Color, for
 * a renderer to read.
 */
using Xamarin.Forms;

namespace Qualatra.Renderers
{
    public class FloatingLabelDatePicker : DatePicker
    {
        /// <summary>
        /// By default Title binds two-way, so a change made on the control flows back to its
        /// source, while Color binds one-way.
        /// </summary>
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(FloatingLabelDatePicker), null, BindingMode.TwoWay);

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(string), typeof(FloatingLabelDatePicker), null, BindingMode.OneWay);

        public string Color
        {
            get { return (string)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }
    }
}
