/*
 * Bindable header entity that InventaireDetail rows point back to. Each setter goes through
 * Prism's SetProperty, which stores the value and raises PropertyChanged only when it differs, so
 * bound views refresh. It holds edited and unedited counts, an Items count, a total Valeur, a sent
 * flag and the VendeurId required by IVendeurAware. These counts and the Valeur are stored as
 * given; nothing in this class derives them from its detail rows.
 */
using Prism.Mvvm;
using System;

namespace Qualatra.Core.Entities
{
    public class Inventaire : BindableBase, Interfaces.IEntityEx, Interfaces.ISentable, Interfaces.IVendeurAware
    {
        /// <summary>
        /// Starts at today's date with a midnight time, so a new instance is dated without an
        /// explicit set.
        /// </summary>
        private DateTime date = DateTime.Today;
        private int id;
        private string label;
        private int editedCount;
        private int uneditedCount;
        private decimal valeur;
        private int items;
        private bool isSent;
        private int vendeurId;

        public virtual int Id {
            get => id;
            set => SetProperty(ref id, value);
        }

        public virtual string Label {
            get => label;
            set => SetProperty(ref label, value);
        }

        public virtual DateTime Date { 
            get => date;
            set => SetProperty(ref date, value);
        }

        public virtual int EditedCount {
            get => editedCount;
            set => SetProperty(ref editedCount, value);
        }

        public virtual int UneditedCount {
            get => uneditedCount;
            set => SetProperty(ref uneditedCount, value);
        }

        public virtual decimal Valeur {
            get => valeur;
            set => SetProperty(ref valeur, value);
        }

        public virtual int Items {
            get => items;
            set => SetProperty(ref items, value);
        }

        public virtual bool IsSent {
            get => isSent;
            set => SetProperty(ref isSent, value);
        }

        public virtual int VendeurId {
            get => vendeurId;
            set => SetProperty(ref vendeurId, value);
        }
    }
}
