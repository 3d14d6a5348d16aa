/*
 * Visite holds one visit to a Tiers, as bindable properties: date, type, status, remarks and
 * position. Each setter goes through BindableBase.SetProperty, which raises PropertyChanged only
 * when the new value differs from the stored one. Reference-typed members (Tiers, StatutVisite,
 * RmqIds) compare by the default equality comparer, so changes inside those objects do not notify
 * through Visite.
 */
using System;
using System.Collections.Generic;
using Prism.Mvvm;
using Qualatra.Core.Entities.Interfaces;

namespace Qualatra.Core.Entities
{
    using System;    
    public class Visite : BindableBase, IEntityEx, ISentable, IVendeurAware 
    {
    		/// <summary>
    		/// Unlike Transact, _date has no initializer and starts at DateTime.MinValue.
    		/// </summary>
    		private DateTime _date;
    		private int _id;
    		private bool _isSent;
    		private string _latitude;
    		private string _longitude;
    		/// <summary>
    		/// This starts null. SetProperty compares the list itself, so adding items to the
    		/// current list raises no PropertyChanged on Visite; only assigning a different list
    		/// does.
    		/// </summary>
    		private IList<int> _rmqIds;
    		private string _rmq;
    		private Tiers _tiers;
    		private int _type;
    		private StatutVisite _statutVisite;
    		private int _vendeurId;
    		
    		public virtual int Id {
    			get => _id;
    			set => SetProperty(ref _id, value);
    		}

    		public virtual DateTime Date {
    			get => _date;
    			set => SetProperty(ref _date, value);
    		}

    		public virtual int Type {
    			get => _type;
    			set => SetProperty(ref _type, value);
    		}

    		public virtual Tiers Tiers {
    			get => _tiers;
    			set => SetProperty(ref _tiers, value);
    		}

    		/// <summary>
    		/// For example, RmqIds.Add(4) leaves bound views stale, while assigning a new list
    		/// containing 4 raises a notification.
    		/// </summary>
    		public virtual IList<int> RmqIds {
    			get => _rmqIds;
    			set => SetProperty(ref _rmqIds, value);
    		}

    		/// <summary>
    		/// Rmq is stored separately from RmqIds. Neither is built from the other here.
    		/// </summary>
    		public virtual string Rmq {
    			get => _rmq;
    			set => SetProperty(ref _rmq, value);
    		}

    		public virtual string Latitude {
    			get => _latitude;
    			set => SetProperty(ref _latitude, value);
    		}

    		public virtual string Longitude {
    			get => _longitude;
    			set => SetProperty(ref _longitude, value);
    		}

    		public virtual bool IsSent {
    			get => _isSent;
    			set => SetProperty(ref _isSent, value);
    		}

    		/// <summary>
    		/// This holds the StatutVisite object itself, so an edit to its Label raises no
    		/// notification on Visite.
    		/// </summary>
    		public virtual StatutVisite StatutVisite {
    			get => _statutVisite;
    			set => SetProperty(ref _statutVisite, value);
    		}

    		public virtual int VendeurId {
    			get => _vendeurId;
    			set => SetProperty(ref _vendeurId, value);
    		}
    		    }
}
