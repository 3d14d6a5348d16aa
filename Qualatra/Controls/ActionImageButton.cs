/*
 * A Button whose glyph text, colour, size, background and command are separate bindable
 * properties. Each property's change callback copies the new value straight onto the matching
 * Button property: Text, TextColor, FontSize, BackgroundColor or Command.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace Qualatra.Controls
{
    /// <summary>
    /// A glyph button: IconText, IconColor and IconSize are its text, colour and size;
    /// ActionCommand is its command.
    /// </summary>
    public class ActionImageButton : Button
    {
        /// <summary>
        /// Change callbacks run only when a value changes, so a default left in place (null text,
        /// Color.Default or a size of -1) is never pushed to the Button, which keeps its own value.
        /// </summary>
        public static readonly BindableProperty IconTextProperty = BindableProperty.Create(nameof(IconText), typeof(string), typeof(ActionImageButton), null,
            propertyChanged: (b, o, n) => ((Button)b).Text = (string)n);

        public static readonly BindableProperty IconColorProperty = BindableProperty.Create(nameof(IconColor), typeof(Color), typeof(ActionImageButton), Color.Default,
            propertyChanged: (b, o, n) => ((Button)b).TextColor = (Color)n);

        public static readonly BindableProperty IconSizeProperty = BindableProperty.Create(nameof(IconSize), typeof(double), typeof(ActionImageButton), -1d,
            propertyChanged: (b, o, n) => ((Button)b).FontSize = (double)n);

        public static readonly BindableProperty ButtonBackgroundColorProperty = BindableProperty.Create(nameof(ButtonBackgroundColor), typeof(Color), typeof(ActionImageButton), Color.Default,
            propertyChanged: (b, o, n) => ((Button)b).BackgroundColor = (Color)n);

        /// <summary>
        /// Each change assigns Command directly, so if Command is also set elsewhere, whichever
        /// change came last wins.
        /// </summary>
        public static readonly BindableProperty ActionCommandProperty = BindableProperty.Create(nameof(ActionCommand), typeof(ICommand), typeof(ActionImageButton), null,
            propertyChanged: (b, o, n) => ((Button)b).Command = (ICommand)n);

        /// <summary>
        /// Reading IconText returns the bindable value, not Button.Text, so setting Text directly
        /// does not update it.
        /// </summary>
        public string IconText { get => (string)GetValue(IconTextProperty); set => SetValue(IconTextProperty, value); }
        public Color IconColor { get => (Color)GetValue(IconColorProperty); set => SetValue(IconColorProperty, value); }
        public double IconSize { get => (double)GetValue(IconSizeProperty); set => SetValue(IconSizeProperty, value); }
        public Color ButtonBackgroundColor { get => (Color)GetValue(ButtonBackgroundColorProperty); set => SetValue(ButtonBackgroundColorProperty, value); }
        public ICommand ActionCommand { get => (ICommand)GetValue(ActionCommandProperty); set => SetValue(ActionCommandProperty, value); }
    }
}
