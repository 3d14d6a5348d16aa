/*
 * Bindable sort choice with an integer Id, a Label and an IsSelected flag; setters use Prism's
 * SetProperty, which raises PropertyChanged only on an actual change, so toggling IsSelected
 * updates bound views.
 */
using Prism.Mvvm;

namespace Qualatra.Core.Entities.Extra
{
    public class SortType : BindableBase
    {
        #region Fields(3) - private

        private int _id;
        private string _label;
        private bool _isSelected;

        #endregion Fields

        #region Properties(3) - public


        public int Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }

        public string Label
        {
            get { return _label; }
            set { SetProperty(ref _label, value); }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }


        #endregion Properties
    }
}
