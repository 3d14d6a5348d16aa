/*
 * Bindable sort option for IEntityEx entities: an id, display text, a selection flag and the field
 * to sort on as an expression; setters use Prism's SetProperty so bound views see changes.
 */
using Prism.Mvvm;
using System;
using System.Linq.Expressions;
using Qualatra.Core.Entities.Interfaces;

namespace Qualatra.Core.Entities.Extra
{
    public class SortInfo<T> : BindableBase
        where T : IEntityEx
    {
        #region Fields(4) - private

        private string _id;
        private Expression<Func<T, object>> _field;
        private string _displayField;
        private bool _isSelected;

        #endregion Fields

        #region Properties(4) - public

        public string Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }
        /// <summary>
        /// Typed to return object, so a value-type member is wrapped in a Convert node inside the
        /// expression tree.
        /// </summary>
        public Expression<Func<T, object>> SortField
        {
            get { return _field; }
            set { SetProperty(ref _field, value); }
        }

        public string DisplayField
        {
            get { return _displayField; }
            set { SetProperty(ref _displayField, value); }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }


        #endregion Properties
    }
}
