using Xamarin.Forms;

namespace Qualatra.Controls
{
    /// <summary>
    /// Base of the journal and listing pages: a toolbar item that the page binds to its view
    /// model's sort command.
    /// </summary>
    public class BasePage : ContentPage
    {
        protected readonly ToolbarItem SortItem;

        public BasePage()
        {
            SortItem = new ToolbarItem
            {
                Order = ToolbarItemOrder.Primary,
                IconImageSource = new FontImageSource { Glyph = Qualatra.Icon.SORT, FontFamily = Fonts.FontAwesome, Size = 24 }
            };
            ToolbarItems.Add(SortItem);
        }
    }
}
