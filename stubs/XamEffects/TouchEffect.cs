// Stand-in for XamEffects.TouchEffect: the touch-ripple colour is drawn by a renderer, so the attached Color is only kept.
using Xamarin.Forms;

namespace XamEffects
{
    public static class TouchEffect
    {
        public static readonly BindableProperty ColorProperty = BindableProperty.CreateAttached("Color", typeof(Color), typeof(TouchEffect), Color.Default);

        public static Color GetColor(BindableObject view) => (Color)view.GetValue(ColorProperty);
        public static void SetColor(BindableObject view, Color value) => view.SetValue(ColorProperty, value);
    }
}

namespace XamEffects.Droid
{
    // Stand-in for XamEffects.Droid.Effects (the Android effect registration): nothing to register headless.
    public static class Effects
    {
        public static void Init() { }
    }
}
