/*
 * Constructor of VisiteShowPage, which only builds the controls its XAML declares.
 */
using Xamarin.Forms;

namespace Qualatra.Views
{
    public partial class VisiteShowPage : ContentPage
    {
        public VisiteShowPage()
        {
            InitializeComponent();
        }
    }
}
