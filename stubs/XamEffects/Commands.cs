// Stand-in for XamEffects.Commands: the Tap attached command is carried out by a TapGestureRecognizer on the view.
using System.Windows.Input;
using Xamarin.Forms;

namespace XamEffects
{
    /// <summary>
    /// Runs the Tap command through one TapGestureRecognizer kept per view, rather than through a
    /// platform effect as XamEffects does.
    /// </summary>
    public static class Commands
    {
        public static readonly BindableProperty TapProperty = BindableProperty.CreateAttached("Tap", typeof(ICommand), typeof(Commands), null,
            propertyChanged: OnTapChanged);

        static readonly BindableProperty TapRecognizerProperty = BindableProperty.CreateAttached("TapRecognizer", typeof(TapGestureRecognizer), typeof(Commands), null);

        public static ICommand GetTap(BindableObject view) => (ICommand)view.GetValue(TapProperty);
        public static void SetTap(BindableObject view, ICommand value) => view.SetValue(TapProperty, value);

        static void OnTapChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is View view)) return;
            var tap = (TapGestureRecognizer)view.GetValue(TapRecognizerProperty);
            if (tap == null)
            {
                tap = new TapGestureRecognizer();
                view.SetValue(TapRecognizerProperty, tap);
                view.GestureRecognizers.Add(tap);
            }
            tap.Command = (ICommand)newValue;
        }
    }
}
