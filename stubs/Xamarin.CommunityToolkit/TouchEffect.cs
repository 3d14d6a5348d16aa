// Stand-in for Xamarin.CommunityToolkit.Effects.TouchEffect: the attached properties the app sets; long press is a device gesture, so nothing raises it here.
using System.Windows.Input;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Effects
{
    /// <summary>
    /// NativeAnimation is stored but plays no touch animation, unlike the toolkit's TouchEffect.
    /// </summary>
    public static class TouchEffect
    {
        public static readonly BindableProperty LongPressCommandProperty = BindableProperty.CreateAttached("LongPressCommand", typeof(ICommand), typeof(TouchEffect), null);
        public static readonly BindableProperty LongPressCommandParameterProperty = BindableProperty.CreateAttached("LongPressCommandParameter", typeof(object), typeof(TouchEffect), null);
        public static readonly BindableProperty NativeAnimationProperty = BindableProperty.CreateAttached("NativeAnimation", typeof(bool), typeof(TouchEffect), false);

        public static ICommand GetLongPressCommand(BindableObject b) => (ICommand)b.GetValue(LongPressCommandProperty);
        public static void SetLongPressCommand(BindableObject b, ICommand value) => b.SetValue(LongPressCommandProperty, value);
        public static object GetLongPressCommandParameter(BindableObject b) => b.GetValue(LongPressCommandParameterProperty);
        public static void SetLongPressCommandParameter(BindableObject b, object value) => b.SetValue(LongPressCommandParameterProperty, value);
        public static bool GetNativeAnimation(BindableObject b) => (bool)b.GetValue(NativeAnimationProperty);
        public static void SetNativeAnimation(BindableObject b, bool value) => b.SetValue(NativeAnimationProperty, value);
    }
}
