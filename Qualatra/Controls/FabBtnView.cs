using Xamarin.Forms;

namespace Qualatra.Controls
{
    /// <summary>
    /// The floating add button of the journals: a round button showing IconText.
    /// </summary>
    public class FabBtnView : Button
    {
        public static readonly BindableProperty IconTextProperty = BindableProperty.Create(nameof(IconText), typeof(string), typeof(FabBtnView), Qualatra.Icon.PLUS,
            propertyChanged: (b, o, n) => ((Button)b).Text = (string)n);

        public FabBtnView()
        {
            Text = IconText;
            CornerRadius = 28;
            WidthRequest = HeightRequest = 56;
            Margin = 16;
        }

        public string IconText { get => (string)GetValue(IconTextProperty); set => SetValue(IconTextProperty, value); }
    }
}
