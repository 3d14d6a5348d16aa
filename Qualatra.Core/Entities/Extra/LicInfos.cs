/*
 * Bindable set of eight values, six strings plus two nullable dates, each kept in a private field
 * and exposed through a property whose setter calls Prism's SetProperty. SetProperty raises
 * PropertyChanged only when the new value differs from the stored one, so bound views refresh only
 * on real changes.
 */
using System;
using Prism.Mvvm;

namespace Qualatra.Core.Entities.Extra
{
    public class LicInfos : BindableBase
    {
        #region Fields(8) - private

        private string _id;
        private string _name;
        private string _type;
        private DateTime? _issueDate;
        /// <summary>
        /// Backs the PurchaseDate property; the field and property names differ, so search for both
        /// when renaming.
        /// </summary>
        private DateTime? _purchasedDate;
        private string _index;
        private string _email;
        private string _em;

        #endregion Fields

        #region Properties(8) - public

        public string Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }

        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        public string Type
        {
            get { return _type; }
            set { SetProperty(ref _type, value); }
        }

        /// <summary>
        /// Nullable, so an unset date stays null instead of DateTime.MinValue, and bindings reading
        /// it must handle null.
        /// </summary>
        public DateTime? IssueDate
        {
            get { return _issueDate; }
            set { SetProperty(ref _issueDate, value); }
        }

        public DateTime? PurchaseDate
        {
            get { return _purchasedDate; }
            set { SetProperty(ref _purchasedDate, value); }
        }

        public string Index
        {
            get { return _index; }
            set { SetProperty(ref _index, value); }
        }

        public string Email
        {
            get { return _email; }
            set { SetProperty(ref _email, value); }
        }

        public string Em
        {
            get { return _em; }
            set { SetProperty(ref _em, value); }
        }


        #endregion Properties
    }
}
