/*
 * Constructor of VisiteEditPage, which only builds the controls its XAML declares.
 */
using Xamarin.Forms;

namespace Qualatra.Views
{
    public partial class VisiteEditPage : ContentPage
    {
        public VisiteEditPage()
        {
            InitializeComponent();
        }
    }
}
