/*
 * Selectable filter option with a numeric Id, a display Label and icon text and color.
 * DetInvFilters treats only Id > 0 as an actual selection. The setters assign fields directly and
 * raise no property-change notification.
 */
using Prism.Mvvm;
namespace Qualatra.Core.Entities.Filters
{
    public class FilterEntityBase : BindableBase
    {
        private int _id;
        public int Id
        {
            get => _id;
            set => _id = value;
        }

        private string _label;
        public string Label
        {
            get => _label;
            set => _label = value;
        }

        private string _iconText;
        public string IconText
        {
            get => _iconText;
            set => _iconText = value;
        }
        private string _iconColor;
        public string IconColor
        {
            get => _iconColor;
            set => _iconColor = value;
        }
    }
}
