/*
 * Produit holds one product record as bindable properties. Each setter passes through Prism's
 * BindableBase.SetProperty, which stores the value and raises PropertyChanged, naming the calling
 * property, only when the new value differs from the stored one under the default equality
 * comparer. A bound view therefore refreshes on real changes only. No setter reads or updates
 * another field, so related values such as the quantities, the five prices or the two photo
 * strings must each be set by the caller.
 */
using Prism.Mvvm;
using Qualatra.Core.Entities.Interfaces;

namespace Qualatra.Core.Entities
{
    /// <summary>
    /// All members are virtual, so derived types can override any property. Each override that
    /// still calls the base setter keeps the change notification.
    /// </summary>
    public class Produit : BindableBase, IEntityEx, ISentable, IVendeurAware 
    {
    		/// <summary>
    		/// Fields start at their type defaults until a setter runs: 0 for numbers, false for
    		/// flags, null for strings and null for _sousFamKey.
    		/// </summary>
    		private int _id;
    		private int _originId;
    		private string _code;
    		private string _reference;
    		private string _codeBarre;
    		private string _designation;
    		private int _taxeId;
    		/// <summary>
    		/// Quantities are double while prices and costs are decimal. Quantity arithmetic can
    		/// carry binary rounding, such as 0.1 + 0.2 giving 0.30000000000000004, while the money
    		/// fields keep exact decimal digits.
    		/// </summary>
    		private double _qte;
    		private double _qteMagasin;
    		private decimal _pmp;
    		private decimal _dpa;
    		private decimal _prixVente1;
    		private decimal _prixVente2;
    		private decimal _prixVente3;
    		private decimal _prixVente4;
    		private decimal _prixVente5;
    		private int _ordre;
    		private int _emplKey;
    		private int _statutKey;
    		private int _famKey;
    		/// <summary>
    		/// This is the only nullable key in the class, so "no value" (null) stays distinct from
    		/// 0.
    		/// </summary>
    		private int? _sousFamKey;
    		private int _marqueKey;
    		private string _photo;
    		private string _fullPathPhoto;
    		private bool _isSelected;
    		private double _qaQte;
    		private bool _isSent;
    		private int _vendeurId;
    		private bool _isDirty;
    		private int _promoId;
    		
    		/// <summary>
    		/// Assigning the value already held returns early without raising PropertyChanged. For
    		/// example, setting Id to 5 twice notifies only once.
    		/// </summary>
    		public virtual int Id {
    			get => _id;
    			set => SetProperty(ref _id, value);
    		}

    		public virtual int OriginId {
    			get => _originId;
    			set => SetProperty(ref _originId, value);
    		}

    		public virtual string Code {
    			get => _code;
    			set => SetProperty(ref _code, value);
    		}

    		public virtual string Reference {
    			get => _reference;
    			set => SetProperty(ref _reference, value);
    		}

    		public virtual string CodeBarre {
    			get => _codeBarre;
    			set => SetProperty(ref _codeBarre, value);
    		}

    		public virtual string Designation {
    			get => _designation;
    			set => SetProperty(ref _designation, value);
    		}

    		public virtual int TaxeId {
    			get => _taxeId;
    			set => SetProperty(ref _taxeId, value);
    		}

    		public virtual double Qte {
    			get => _qte;
    			set => SetProperty(ref _qte, value);
    		}

    		public virtual double QteMagasin {
    			get => _qteMagasin;
    			set => SetProperty(ref _qteMagasin, value);
    		}

    		public virtual decimal Pmp {
    			get => _pmp;
    			set => SetProperty(ref _pmp, value);
    		}

    		public virtual decimal Dpa {
    			get => _dpa;
    			set => SetProperty(ref _dpa, value);
    		}

    		public virtual decimal PrixVente1 {
    			get => _prixVente1;
    			set => SetProperty(ref _prixVente1, value);
    		}

    		public virtual decimal PrixVente2 {
    			get => _prixVente2;
    			set => SetProperty(ref _prixVente2, value);
    		}

    		public virtual decimal PrixVente3 {
    			get => _prixVente3;
    			set => SetProperty(ref _prixVente3, value);
    		}

    		public virtual decimal PrixVente4 {
    			get => _prixVente4;
    			set => SetProperty(ref _prixVente4, value);
    		}

    		public virtual decimal PrixVente5 {
    			get => _prixVente5;
    			set => SetProperty(ref _prixVente5, value);
    		}

    		public virtual int Ordre {
    			get => _ordre;
    			set => SetProperty(ref _ordre, value);
    		}

    		public virtual int EmplKey {
    			get => _emplKey;
    			set => SetProperty(ref _emplKey, value);
    		}

    		public virtual int StatutKey {
    			get => _statutKey;
    			set => SetProperty(ref _statutKey, value);
    		}

    		public virtual int FamKey {
    			get => _famKey;
    			set => SetProperty(ref _famKey, value);
    		}

    		/// <summary>
    		/// Setting null when the value is already null raises no notification. Changing from
    		/// null to 0 does notify, because the two values are not equal.
    		/// </summary>
    		public virtual int? SousFamKey {
    			get => _sousFamKey;
    			set => SetProperty(ref _sousFamKey, value);
    		}

    		public virtual int MarqueKey {
    			get => _marqueKey;
    			set => SetProperty(ref _marqueKey, value);
    		}

    		public virtual string Photo {
    			get => _photo;
    			set => SetProperty(ref _photo, value);
    		}

    		/// <summary>
    		/// This is stored independently of Photo. Changing Photo leaves FullPathPhoto untouched
    		/// until it is assigned too.
    		/// </summary>
    		public virtual string FullPathPhoto {
    			get => _fullPathPhoto;
    			set => SetProperty(ref _fullPathPhoto, value);
    		}

    		public virtual bool IsSelected {
    			get => _isSelected;
    			set => SetProperty(ref _isSelected, value);
    		}

    		public virtual double QaQte {
    			get => _qaQte;
    			set => SetProperty(ref _qaQte, value);
    		}

    		/// <summary>
    		/// Nothing in this class sets IsSent. It changes only when outside code assigns it.
    		/// </summary>
    		public virtual bool IsSent {
    			get => _isSent;
    			set => SetProperty(ref _isSent, value);
    		}

    		public virtual int VendeurId {
    			get => _vendeurId;
    			set => SetProperty(ref _vendeurId, value);
    		}

    		/// <summary>
    		/// No other setter sets IsDirty, so editing Designation or a price leaves it false
    		/// unless the caller sets it explicitly.
    		/// </summary>
    		public virtual bool IsDirty {
    			get => _isDirty;
    			set => SetProperty(ref _isDirty, value);
    		}

    		/// <summary>
    		/// This is a plain int with no reference to a Promotion object. Any consistency with
    		/// Promotion.Id rests with the code that assigns it.
    		/// </summary>
    		public virtual int PromoId {
    			get => _promoId;
    			set => SetProperty(ref _promoId, value);
    		}
    		    }
}
