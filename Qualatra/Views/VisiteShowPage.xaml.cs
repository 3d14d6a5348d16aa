/*
 * Builds a read-only page of four caption and value label rows; the first value uses a resource
 * string format and the second a resource converter.
 */
using a;
using Prism.Mvvm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Qualatra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class VisiteShowPage : ContentPage
    {
        public VisiteShowPage()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            SetBinding(TitleProperty, new Binding(k.azj(68667)));
            SetValue(ViewModelLocator.AutowireViewModelProperty, true);

            StackLayout stackLayout = new StackLayout();

            StackLayout firstRow = new StackLayout { Orientation = StackOrientation.Horizontal };
            Label firstCaption = new Label();
            firstCaption.SetValue(Label.TextProperty, k.azj(68657));
            firstRow.Children.Add(firstCaption);
            Label firstValue = new Label();
            firstValue.SetBinding(Label.TextProperty, new Binding(k.azj(68547),
                stringFormat: (string)Application.Current.Resources[k.azj(68680)]));
            firstRow.Children.Add(firstValue);
            stackLayout.Children.Add(firstRow);

            StackLayout secondRow = new StackLayout { Orientation = StackOrientation.Horizontal };
            Label secondCaption = new Label();
            secondCaption.SetValue(Label.TextProperty, k.azj(68566));
            secondRow.Children.Add(secondCaption);
            Label secondValue = new Label();
            secondValue.SetBinding(Label.TextProperty, new Binding(k.azj(68353),
                converter: (IValueConverter)Application.Current.Resources[k.azj(68589)]));
            secondRow.Children.Add(secondValue);
            stackLayout.Children.Add(secondRow);

            StackLayout thirdRow = new StackLayout { Orientation = StackOrientation.Horizontal };
            Label thirdCaption = new Label();
            thirdCaption.SetValue(Label.TextProperty, k.azj(68372));
            thirdRow.Children.Add(thirdCaption);
            Label thirdValue = new Label();
            thirdValue.SetBinding(Label.TextProperty, new Binding(k.azj(68396)));
            thirdRow.Children.Add(thirdValue);
            stackLayout.Children.Add(thirdRow);

            StackLayout fourthRow = new StackLayout { Orientation = StackOrientation.Horizontal };
            Label fourthCaption = new Label();
            fourthCaption.SetValue(Label.TextProperty, k.azj(68404));
            fourthRow.Children.Add(fourthCaption);
            Label fourthValue = new Label();
            fourthValue.SetBinding(Label.TextProperty, new Binding(k.azj(68429)));
            fourthRow.Children.Add(fourthValue);
            stackLayout.Children.Add(fourthRow);

            Content = stackLayout;
        }
    }
}
