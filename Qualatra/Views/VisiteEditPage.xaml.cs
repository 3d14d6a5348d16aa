/*
 * Builds a vertical form in code whose controls bind to the view model that Prism autowires.
 */
using a;
using Prism.Mvvm;
using Qualatra.Controls;
using Qualatra.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Qualatra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class VisiteEditPage : ContentPage
    {
        public VisiteEditPage()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            SetBinding(TitleProperty, new Binding(k.azj(69338)));
            SetValue(ViewModelLocator.AutowireViewModelProperty, true);
            ControlTemplate = (ControlTemplate)Application.Current.Resources[k.azj(69328)];
            SetValue(VisualElement.VisualProperty, new VisualTypeConverter().ConvertFromInvariantString(k.azj(68884)));

            StackLayout stackLayout = new StackLayout();

            FloatingLabelDatePicker floatingLabelDatePicker = new FloatingLabelDatePicker();
            floatingLabelDatePicker.SetValue(FloatingLabelDatePicker.TitleProperty, k.azj(68909));
            floatingLabelDatePicker.SetBinding(DatePicker.DateProperty, new Binding(k.azj(68898), BindingMode.TwoWay));
            floatingLabelDatePicker.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Start);
            stackLayout.Children.Add(floatingLabelDatePicker);

            FinderSearchBarView finderSearchBarView = new FinderSearchBarView();
            finderSearchBarView.SetBinding(FinderSearchBarView.BarcodeSearchCommandProperty, new Binding(k.azj(68917)));
            finderSearchBarView.SetValue(FinderSearchBarView.IconTextProperty, k.azj(69318));
            finderSearchBarView.SetBinding(FinderSearchBarView.KeywordsProperty, new Binding(k.azj(68959)));
            finderSearchBarView.SetBinding(FinderSearchBarView.OpenFinderCommandProperty, new Binding(k.azj(68972)));
            finderSearchBarView.SetBinding(FinderSearchBarView.PlaceholderProperty, new Binding(k.azj(68979)));
            finderSearchBarView.SetBinding(FinderSearchBarView.ReturnCommandProperty, new Binding(k.azj(68741)));
            stackLayout.Children.Add(finderSearchBarView);

            InfosTiersView infosTiersView = new InfosTiersView();
            infosTiersView.SetBinding(BindableObject.BindingContextProperty, new Binding(k.azj(68781)));
            stackLayout.Children.Add(infosTiersView);

            Picker picker = new Picker();
            picker.SetValue(Picker.TitleProperty, k.azj(68785));
            picker.SetValue(View.MarginProperty, new Thickness(0d, -7d, 0d, 0d));
            picker.ItemDisplayBinding = new Binding(k.azj(68808));
            picker.SetBinding(Picker.ItemsSourceProperty, new Binding(k.azj(68814)));
            picker.SetBinding(Picker.SelectedItemProperty, new Binding(k.azj(68829), BindingMode.TwoWay));
            picker.SetDynamicResource(Picker.TitleColorProperty, k.azj(68844));
            stackLayout.Children.Add(picker);

            Entry entry = new Entry();
            entry.SetValue(View.MarginProperty, new Thickness(0d, 0d, 0d, 0d));
            entry.SetValue(InputView.KeyboardProperty, new KeyboardTypeConverter().ConvertFromInvariantString(k.azj(68849)));
            entry.SetValue(Entry.PlaceholderProperty, k.azj(68854));
            entry.SetBinding(Entry.TextProperty, new Binding(k.azj(68623)));
            stackLayout.Children.Add(entry);

            Content = stackLayout;
        }
    }
}
