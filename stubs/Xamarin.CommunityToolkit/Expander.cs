// Stand-in for Xamarin.CommunityToolkit.UI.Views.Expander: a header and a content view; tapping the header toggles IsExpanded, which shows or hides the content.
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views
{
    /// <summary>
    /// Shows or hides Content at once through IsVisible, with no expand animation, unlike the
    /// toolkit's Expander. Header and Content are laid out as the first and later children of a
    /// StackLayout.
    /// </summary>
    [ContentProperty(nameof(Content))]
    public class Expander : StackLayout
    {
        public static readonly BindableProperty IsExpandedProperty = BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(Expander), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((Expander)b).ShowContent());
        public static readonly BindableProperty HeaderProperty = BindableProperty.Create(nameof(Header), typeof(View), typeof(Expander),
            propertyChanged: (b, o, n) => ((Expander)b).Place((View)o, (View)n, 0));
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(Expander),
            propertyChanged: (b, o, n) => ((Expander)b).Place((View)o, (View)n, 1));

        readonly TapGestureRecognizer _headerTap = new TapGestureRecognizer();

        public Expander()
        {
            Spacing = 0;
            _headerTap.Tapped += (s, e) => IsExpanded = !IsExpanded;
        }

        public bool IsExpanded { get => (bool)GetValue(IsExpandedProperty); set => SetValue(IsExpandedProperty, value); }
        public View Header { get => (View)GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }

        void Place(View oldView, View newView, int slot)
        {
            if (oldView != null)
            {
                Children.Remove(oldView);
                if (slot == 0) oldView.GestureRecognizers.Remove(_headerTap);
            }
            if (newView == null) return;
            if (slot == 0)
            {
                newView.GestureRecognizers.Add(_headerTap);
                Children.Insert(0, newView);
            }
            else
                Children.Add(newView);
            ShowContent();
        }

        void ShowContent()
        {
            if (Content != null) Content.IsVisible = IsExpanded;
        }
    }
}
