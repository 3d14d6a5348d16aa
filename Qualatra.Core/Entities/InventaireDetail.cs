/*
 * Bindable line entity linking an Inventaire to a Produit, with current Prix and Qte beside their
 * initial values. Setting Prix or Qte recomputes Valeur through CalcValeur, while PrixInit and
 * QteInit never affect it. Changing Edited alone leaves Valeur stale until CalcValeur is called
 * again.
 */
using Prism.Mvvm;

namespace Qualatra.Core.Entities
{
    public class InventaireDetail : BindableBase, Interfaces.IEntityEx, Interfaces.ISentable
    {
        private int id;
        private Inventaire inventaire;
        private decimal prix;
        private double qte;
        private decimal valeur;
        private decimal prixInit;
        private double qteInit;
        private Produit produit;
        private bool isSent;

        public virtual int Id {
            get => id;
            set => SetProperty(ref id, value);
        }

        public virtual Inventaire Inventaire {
            get => inventaire;
            set => SetProperty(ref inventaire, value);
        }

        public virtual decimal Prix { 
            get => prix;
            set
            {
                // The store must happen before CalcValeur, because CalcValeur reads the property
                // and would otherwise use the old price.
                SetProperty(ref prix, value);
                CalcValeur();
            }
        }
        public virtual double Qte { 
            get => qte; 
            set
            {
                SetProperty(ref qte, value);
                CalcValeur();
            }
        }
        public virtual decimal Valeur
        {
            get => valeur;
            set => SetProperty(ref valeur, value);
        }

        public virtual decimal PrixInit { get => prixInit;
            set => SetProperty(ref prixInit, value);
        }

        public virtual double QteInit { get => qteInit;
            set => SetProperty(ref qteInit, value);
        }

        public virtual Produit Produit { get => produit;
            set => SetProperty(ref produit, value);
        }

        /// <summary>
        /// Example: Qte 2.5 and Prix 4.00 give Valeur 10.00, while Edited false gives 0 whatever
        /// the inputs. Casting Qte to decimal throws OverflowException for NaN, infinity or values
        /// beyond decimal's range.
        /// </summary>
        public void CalcValeur()
        {
            if (Edited) {
                Valeur = (decimal)Qte * Prix;
                return;
            }
            Valeur = decimal.Zero;
        }

        public virtual bool IsSent { get => isSent;
            set => SetProperty(ref isSent, value);
        }
        public virtual bool Edited { get => edited; set => SetProperty(ref edited, value); }

        /// <summary>
        /// Defaults to true, so a new line is valued as soon as Prix and Qte are set.
        /// </summary>
        private bool edited = true;
    }
}
