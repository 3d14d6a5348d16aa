/*
 * Transact holds one money movement tied to a Tiers, as bindable properties. Each setter goes
 * through BindableBase.SetProperty, so PropertyChanged is raised only when a value changes.
 * Nothing here adjusts the Tiers balance when the amount is set.
 */
using System;
using Prism.Mvvm;
using Qualatra.Core.Entities.Interfaces;

namespace Qualatra.Core.Entities
{
    using System;    
    public class Transact : BindableBase, IEntityEx, ISentable, IVendeurAware, ISoldeAware 
    {
    		/// <summary>
    		/// The initializer gives a new instance today's local date at midnight, so Date is
    		/// never DateTime.MinValue before the caller sets it.
    		/// </summary>
    		private DateTime _date = DateTime.Today;
    		private int _id;
    		private bool _isSent;
    		private decimal _montant;
    		private string _description;
    		private int _modeId;
    		private string _latitude;
    		private string _longitude;
    		/// <summary>
    		/// This holds a Tiers object, not an id. Edits inside that object raise PropertyChanged
    		/// on the Tiers itself, not on this Transact.
    		/// </summary>
    		private Tiers _tiers;
    		private int _type;
    		private int _vendeurId;
    		
    		public virtual int Id {
    			get => _id;
    			set => SetProperty(ref _id, value);
    		}

    		public virtual DateTime Date {
    			get => _date;
    			set => SetProperty(ref _date, value);
    		}

    		public virtual string Description {
    			get => _description;
    			set => SetProperty(ref _description, value);
    		}

    		/// <summary>
    		/// Montant is stored exactly as given. Its sign and value are not checked against Type.
    		/// </summary>
    		public virtual decimal Montant {
    			get => _montant;
    			set => SetProperty(ref _montant, value);
    		}

    		/// <summary>
    		/// Reassigning the same instance counts as no change, so it raises no notification.
    		/// </summary>
    		public virtual Tiers Tiers {
    			get => _tiers;
    			set => SetProperty(ref _tiers, value);
    		}

    		public virtual int Type {
    			get => _type;
    			set => SetProperty(ref _type, value);
    		}

    		public virtual bool IsSent {
    			get => _isSent;
    			set => SetProperty(ref _isSent, value);
    		}

    		public virtual string Latitude {
    			get => _latitude;
    			set => SetProperty(ref _latitude, value);
    		}

    		public virtual string Longitude {
    			get => _longitude;
    			set => SetProperty(ref _longitude, value);
    		}

    		public virtual int VendeurId {
    			get => _vendeurId;
    			set => SetProperty(ref _vendeurId, value);
    		}

    		public virtual int ModeId {
    			get => _modeId;
    			set => SetProperty(ref _modeId, value);
    		}
    		    }
}
