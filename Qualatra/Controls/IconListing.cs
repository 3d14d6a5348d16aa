/*
 * A centred Label whose IconText and IconColor properties copy their new values onto Text and
 * TextColor through change callbacks.
 */
using Xamarin.Forms;

namespace Qualatra.Controls
{
    /// <summary>
    /// The glyph at the head of a list row, in the colour of the row's kind.
    /// </summary>
    public class IconListing : Label
    {
        /// <summary>
        /// The null default never triggers the callback, so the label stays empty until IconText is
        /// set.
        /// </summary>
        public static readonly BindableProperty IconTextProperty = BindableProperty.Create(nameof(IconText), typeof(string), typeof(IconListing), null,
            propertyChanged: (b, o, n) => ((Label)b).Text = (string)n);

        public static readonly BindableProperty IconColorProperty = BindableProperty.Create(nameof(IconColor), typeof(Color), typeof(IconListing), Color.Default,
            propertyChanged: (b, o, n) => ((Label)b).TextColor = (Color)n);

        /// <summary>
        /// Alignment is fixed here, and the bindable properties only ever change the text and
        /// colour.
        /// </summary>
        public IconListing()
        {
            HorizontalTextAlignment = TextAlignment.Center;
            VerticalTextAlignment = TextAlignment.Center;
        }

        public string IconText { get => (string)GetValue(IconTextProperty); set => SetValue(IconTextProperty, value); }
        public Color IconColor { get => (Color)GetValue(IconColorProperty); set => SetValue(IconColorProperty, value); }
    }
}
