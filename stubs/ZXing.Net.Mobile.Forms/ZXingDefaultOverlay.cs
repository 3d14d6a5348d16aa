// Stand-in for ZXing.Net.Mobile.Forms.ZXingDefaultOverlay: the scanner's top/bottom texts and flash-button switch, as labels in a grid.
using Xamarin.Forms;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingDefaultOverlay : Grid
    {
        public static readonly BindableProperty ShowFlashButtonProperty = BindableProperty.Create(nameof(ShowFlashButton), typeof(bool), typeof(ZXingDefaultOverlay), false);
        public static readonly BindableProperty TopTextProperty = BindableProperty.Create(nameof(TopText), typeof(string), typeof(ZXingDefaultOverlay));
        public static readonly BindableProperty BottomTextProperty = BindableProperty.Create(nameof(BottomText), typeof(string), typeof(ZXingDefaultOverlay));

        public ZXingDefaultOverlay()
        {
            var top = new Label { VerticalOptions = LayoutOptions.Start };
            var bottom = new Label { VerticalOptions = LayoutOptions.End };
            top.SetBinding(Label.TextProperty, new Binding(nameof(TopText), source: this));
            bottom.SetBinding(Label.TextProperty, new Binding(nameof(BottomText), source: this));
            Children.Add(top);
            Children.Add(bottom);
        }

        /// <summary>
        /// Stored only: this stub draws no flash button, unlike the library overlay, which shows
        /// one while this is true.
        /// </summary>
        public bool ShowFlashButton { get => (bool)GetValue(ShowFlashButtonProperty); set => SetValue(ShowFlashButtonProperty, value); }
        public string TopText { get => (string)GetValue(TopTextProperty); set => SetValue(TopTextProperty, value); }
        public string BottomText { get => (string)GetValue(BottomTextProperty); set => SetValue(BottomTextProperty, value); }
    }
}
