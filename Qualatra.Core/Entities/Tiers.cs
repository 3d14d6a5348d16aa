/*
 * Tiers holds one party record as bindable properties: contact data, position, balance figures and
 * per-kind running totals and counts. Each setter goes through BindableBase.SetProperty, which
 * raises PropertyChanged only when the value actually changes. None of the properties are
 * computed: the balances, totals and counts are never derived from one another inside this class,
 * so whatever code fills them keeps them consistent. Transact and Visite hold references to
 * instances of this class.
 */
using System;
using Prism.Mvvm;
using Qualatra.Core.Entities.Interfaces;

namespace Qualatra.Core.Entities
{
    using System;    
    /// <summary>
    /// Every property is virtual and can be overridden. An override that skips the base setter also
    /// skips PropertyChanged.
    /// </summary>
    public class Tiers : BindableBase, IEntityEx, ISentable, IVendeurAware 
    {
    		/// <summary>
    		/// Until assigned, strings are null, numbers are 0 and flags are false. A new instance
    		/// therefore starts with every total and count at zero.
    		/// </summary>
    		private string _adresse;
    		private string _code;
    		private string _fax;
    		private int _id;
    		private bool _isSent;
    		private bool _isSpecial;
    		/// <summary>
    		/// Coordinates are kept as strings, so nothing here checks them for numeric form or
    		/// range.
    		/// </summary>
    		private string _latitude;
    		private string _longitude;
    		private string _nom;
    		private int _originId;
    		/// <summary>
    		/// _positioned is independent of the coordinate strings. Setting Latitude and Longitude
    		/// leaves Positioned false until it is assigned.
    		/// </summary>
    		private bool _positioned;
    		private int _regionId;
    		/// <summary>
    		/// The three balance fields are unrelated in code. Solde is not computed from SoldeInit
    		/// or from the totals, and nothing compares it with SoldeMax.
    		/// </summary>
    		private decimal _solde;
    		private decimal _soldeInit;
    		private decimal _soldeMax;
    		private int _tarifId;
    		private string _tel;
    		private int _type;
    		private int _vendeurId;
    		private bool _isDirty;
    		private bool _reVisit;
    		private string _motif;
    		/// <summary>
    		/// These decimal totals are filled by outside code. Changing one does not update any
    		/// other total or any count.
    		/// </summary>
    		private decimal _totalLivraison;
    		private decimal _totalRetCli;
    		private decimal _totalReception;
    		private decimal _totalRetFournisseur;
    		private decimal _totalBe;
    		private decimal _totalBs;
    		private decimal _totalEnc;
    		private decimal _totalDec;
    		private decimal _totalVersLiv;
    		private decimal _totalVersRetcli;
    		private decimal _totalVersReception;
    		private decimal _totalVersRetFrns;
    		/// <summary>
    		/// Counts are int, separate from the matching decimal totals. A count of 0 with a
    		/// non-zero total is not prevented here.
    		/// </summary>
    		private int _countLivraison;
    		private int _countRetCli;
    		private int _countReception;
    		private int _countRetFournisseur;
    		private int _countBe;
    		private int _countBs;
    		
    		/// <summary>
    		/// Assigning an equal value raises no notification. Setting OriginId from 3 to 3 leaves
    		/// bound views untouched.
    		/// </summary>
    		public virtual int OriginId {
    			get => _originId;
    			set => SetProperty(ref _originId, value);
    		}

    		public virtual string Code {
    			get => _code;
    			set => SetProperty(ref _code, value);
    		}

    		public virtual string Nom {
    			get => _nom;
    			set => SetProperty(ref _nom, value);
    		}

    		public virtual string Adresse {
    			get => _adresse;
    			set => SetProperty(ref _adresse, value);
    		}

    		public virtual string Tel {
    			get => _tel;
    			set => SetProperty(ref _tel, value);
    		}

    		public virtual string Fax {
    			get => _fax;
    			set => SetProperty(ref _fax, value);
    		}

    		public virtual int Type {
    			get => _type;
    			set => SetProperty(ref _type, value);
    		}

    		public virtual bool IsSpecial {
    			get => _isSpecial;
    			set => SetProperty(ref _isSpecial, value);
    		}

    		public virtual decimal SoldeMax {
    			get => _soldeMax;
    			set => SetProperty(ref _soldeMax, value);
    		}

    		public virtual decimal SoldeInit {
    			get => _soldeInit;
    			set => SetProperty(ref _soldeInit, value);
    		}

    		/// <summary>
    		/// Solde is a plain stored value. For example, TotalEnc rising by 100 leaves Solde
    		/// unchanged until the caller sets it.
    		/// </summary>
    		public virtual decimal Solde {
    			get => _solde;
    			set => SetProperty(ref _solde, value);
    		}

    		public virtual string Latitude {
    			get => _latitude;
    			set => SetProperty(ref _latitude, value);
    		}

    		public virtual string Longitude {
    			get => _longitude;
    			set => SetProperty(ref _longitude, value);
    		}

    		public virtual bool Positioned {
    			get => _positioned;
    			set => SetProperty(ref _positioned, value);
    		}

    		/// <summary>
    		/// No setter in this class raises IsDirty, so edits to Nom or Solde leave it as it was.
    		/// </summary>
    		public virtual bool IsDirty {
    			get => _isDirty;
    			set => SetProperty(ref _isDirty, value);
    		}

    		/// <summary>
    		/// TarifId and RegionId are plain int keys. Nothing here checks them against Region.Id
    		/// or any other record.
    		/// </summary>
    		public virtual int TarifId {
    			get => _tarifId;
    			set => SetProperty(ref _tarifId, value);
    		}

    		public virtual int RegionId {
    			get => _regionId;
    			set => SetProperty(ref _regionId, value);
    		}

    		public virtual int Id {
    			get => _id;
    			set => SetProperty(ref _id, value);
    		}

    		public virtual bool IsSent {
    			get => _isSent;
    			set => SetProperty(ref _isSent, value);
    		}

    		public virtual int VendeurId {
    			get => _vendeurId;
    			set => SetProperty(ref _vendeurId, value);
    		}

    		/// <summary>
    		/// ReVisit and Motif are stored independently. Setting one never changes the other.
    		/// </summary>
    		public virtual bool ReVisit {
    			get => _reVisit;
    			set => SetProperty(ref _reVisit, value);
    		}

    		public virtual string Motif {
    			get => _motif;
    			set => SetProperty(ref _motif, value);
    		}

    		public virtual decimal TotalLivraison {
    			get => _totalLivraison;
    			set => SetProperty(ref _totalLivraison, value);
    		}

    		public virtual decimal TotalRetCli {
    			get => _totalRetCli;
    			set => SetProperty(ref _totalRetCli, value);
    		}

    		public virtual decimal TotalReception {
    			get => _totalReception;
    			set => SetProperty(ref _totalReception, value);
    		}

    		public virtual decimal TotalRetFournisseur {
    			get => _totalRetFournisseur;
    			set => SetProperty(ref _totalRetFournisseur, value);
    		}

    		public virtual decimal TotalBe {
    			get => _totalBe;
    			set => SetProperty(ref _totalBe, value);
    		}

    		public virtual decimal TotalBs {
    			get => _totalBs;
    			set => SetProperty(ref _totalBs, value);
    		}

    		public virtual decimal TotalEnc {
    			get => _totalEnc;
    			set => SetProperty(ref _totalEnc, value);
    		}

    		public virtual decimal TotalDec {
    			get => _totalDec;
    			set => SetProperty(ref _totalDec, value);
    		}

    		public virtual decimal TotalVersLiv {
    			get => _totalVersLiv;
    			set => SetProperty(ref _totalVersLiv, value);
    		}

    		public virtual decimal TotalVersRetcli {
    			get => _totalVersRetcli;
    			set => SetProperty(ref _totalVersRetcli, value);
    		}

    		public virtual decimal TotalVersReception {
    			get => _totalVersReception;
    			set => SetProperty(ref _totalVersReception, value);
    		}

    		public virtual decimal TotalVersRetFrns {
    			get => _totalVersRetFrns;
    			set => SetProperty(ref _totalVersRetFrns, value);
    		}

    		/// <summary>
    		/// Each count notifies only on change. Incrementing CountLivraison from 2 to 3 raises
    		/// one PropertyChanged for that property alone.
    		/// </summary>
    		public virtual int CountLivraison {
    			get => _countLivraison;
    			set => SetProperty(ref _countLivraison, value);
    		}

    		public virtual int CountRetCli {
    			get => _countRetCli;
    			set => SetProperty(ref _countRetCli, value);
    		}

    		public virtual int CountReception {
    			get => _countReception;
    			set => SetProperty(ref _countReception, value);
    		}

    		public virtual int CountRetFournisseur {
    			get => _countRetFournisseur;
    			set => SetProperty(ref _countRetFournisseur, value);
    		}

    		public virtual int CountBe {
    			get => _countBe;
    			set => SetProperty(ref _countBe, value);
    		}

    		public virtual int CountBs {
    			get => _countBs;
    			set => SetProperty(ref _countBs, value);
    		}
    		    }
}
