/*
 * Plain data for one home page entry: title and subtitle, icon text with its Xamarin.Forms color,
 * and a command with a string parameter.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace Qualatra.Core.Entities.Extra
{
    public class HomePageItem
    {
        #region Properties(6) - public

        public ICommand Command { get; set; }

        public string CommandParameter { get; set; }

        public string IconText { get; set; }

        public Color IconColor { get; set; }

        public string SubTitle { get; set; }

        public string Title { get; set; }

        #endregion Properties
    }
}
