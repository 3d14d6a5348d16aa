/*
 * Sets up the page: it hides the navigation bar, routes text edits in both entries to one change
 * handler, and builds a command that copies a picked code into the amount entry and focuses it.
 */
using Prism.Commands;
using System;
using System.Threading.Tasks;
using Qualatra.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Qualatra.Views
{

  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class PieceEditDetailsPage : ListingBasePage
  {
    public DelegateCommand<object[]> OnGridSelectedCommand { get; set; }

    public PieceEditDetailsPage()
    {
      InitializeComponent();
      NavigationPage.SetHasNavigationBar(this, false);
      a_code.TextChanged += DataCahnged;
      ammount.TextChanged += DataCahnged;
      OnGridSelectedCommand = new DelegateCommand<object[]>(async t =>
      {
        // An empty argument array leaves both entries untouched.
        if (t.Length == 0) return;
        var code = (string)t[0];
        a_code.Unfocus();
        // Short pause after unfocusing before moving focus to the other entry.
        await Task.Delay(150);
        ammount.Text = code + ' ';
        ammount.Focus();
        // Puts the cursor after the appended space, ready for typing.
        ammount.CursorPosition = ammount.Text.Length;
      });
    }
  }
}
