/*
 * A tappable label that shows a quantity. Amount's change callback writes the number into the
 * inner label, and a tap gesture runs ActionCommand with ActionCommandParameter when the command
 * allows it.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace Qualatra.Controls
{
    /// <summary>
    /// A row's quantity; tapping it runs ActionCommand with ActionCommandParameter.
    /// </summary>
    public class ActionableQteView : ContentView
    {
        public static readonly BindableProperty ActionCommandProperty = BindableProperty.Create(nameof(ActionCommand), typeof(ICommand), typeof(ActionableQteView));

        public static readonly BindableProperty ActionCommandParameterProperty = BindableProperty.Create(nameof(ActionCommandParameter), typeof(object), typeof(ActionableQteView));

        /// <summary>
        /// The number is formatted with plain ToString under the current culture, so 2.5 shows as
        /// "2,5" under a French culture. The label starts as "0" because the callback does not run
        /// for the default value of 0.
        /// </summary>
        public static readonly BindableProperty AmountProperty = BindableProperty.Create(nameof(Amount), typeof(double), typeof(ActionableQteView), 0d,
            propertyChanged: (b, o, n) => ((ActionableQteView)b)._amount.Text = n.ToString());

        /// <summary>
        /// The field initialiser runs before the constructor, so the label already exists when
        /// Content is set.
        /// </summary>
        private readonly Label _amount = new Label { Text = "0", HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };

        public ActionableQteView()
        {
            Content = _amount;
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) =>
            {
                // A null command, or CanExecute returning false, makes the tap do nothing. The
                // parameter is read at tap time and passed to both calls.
                if (ActionCommand?.CanExecute(ActionCommandParameter) == true) ActionCommand.Execute(ActionCommandParameter);
            };
            GestureRecognizers.Add(tap);
        }

        public ICommand ActionCommand { get => (ICommand)GetValue(ActionCommandProperty); set => SetValue(ActionCommandProperty, value); }
        public object ActionCommandParameter { get => GetValue(ActionCommandParameterProperty); set => SetValue(ActionCommandParameterProperty, value); }
        public double Amount { get => (double)GetValue(AmountProperty); set => SetValue(AmountProperty, value); }
    }
}
