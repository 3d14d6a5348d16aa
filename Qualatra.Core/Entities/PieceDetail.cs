/*
 * Holds one line of a document: quantities, unit price before and after a discount, tax amounts
 * and subtotals, plus product data copied onto the line, all raising change notifications through
 * Prism's SetProperty, which assigns and notifies only when the value differs. Each Set* method is
 * meant to be called after the field it is named for has been edited. It treats that field as the
 * input and recomputes the others from it, rounding money to two decimals. Every recompute does
 * nothing while Taxe is null; Colisage is optional and converts between unit and package counts.
 * All recomputes share the Calculating flag, so a recompute started while another one is running
 * returns at once, which stops setters or change handlers from restarting a calculation midway.
 */
using System;
using Prism.Mvvm;
using Qualatra.Core.Entities.Interfaces;
using Qualatra.Core.Helpers;

namespace Qualatra.Core.Entities
{
    public class PieceDetail : BindableBase, IEntityEx
    {
        #region Properties

        private int _id;
        public virtual int Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }

        private double _qte;
        /// <summary>
        /// Quantity in units. It is a double while prices are decimal, so every money formula casts
        /// it first, as in (decimal)Qte * PuHt.
        /// </summary>
        public virtual double Qte
        {
            get { return _qte; }
            set { SetProperty(ref _qte, value); }
        }

        private double _qteColis;
        /// <summary>
        /// Quantity in packages, derived as Qte divided by Colisage.Facteur and rounded to two
        /// places, or equal to Qte when there is no usable factor; SetQteColis goes the other way
        /// and rebuilds Qte from it.
        /// </summary>
        public virtual double QteColis
        {
            get { return _qteColis; }
            set { SetProperty(ref _qteColis, value); }
        }

        private int _tarifIdx;
        public virtual int TarifIdx
        {
            get { return _tarifIdx; }
            set { SetProperty(ref _tarifIdx, value); }
        }

        private decimal _puHtInit;
        /// <summary>
        /// Unit price before discount. The recomputes keep PuHt = PuHtInit - Rist, except SetPuTtc
        /// and SetSousTotalHt with a positive Qte, which set PuHt alone.
        /// </summary>
        public virtual decimal PuHtInit
        {
            get { return _puHtInit; }
            set { SetProperty(ref _puHtInit, value); }
        }

        private double _ristPourcent;
        /// <summary>
        /// Discount as a percentage of PuHtInit, e.g. 15 for 15%; it is a double and is cast to
        /// decimal inside the formulas.
        /// </summary>
        public virtual double RistPourcent
        {
            get { return _ristPourcent; }
            set { SetProperty(ref _ristPourcent, value); }
        }

        private decimal _rist;
        public virtual decimal Rist
        {
            get { return _rist; }
            set { SetProperty(ref _rist, value); }
        }

        private decimal _puHt;
        public virtual decimal PuHt
        {
            get { return _puHt; }
            set { SetProperty(ref _puHt, value); }
        }

        private decimal _sousTotalHt;
        /// <summary>
        /// Line total before tax, rounded to two places: taken from Qte * PuHt in most recomputes,
        /// or worked back from the taxed total in SetPuTtc and SetSousTotalTtc.
        /// </summary>
        public virtual decimal SousTotalHt
        {
            get { return _sousTotalHt; }
            set { SetProperty(ref _sousTotalHt, value); }
        }

        private decimal _sousTotalTva;
        /// <summary>
        /// Tax of the line, normally Taxe.Taux percent of the already rounded SousTotalHt;
        /// SetSousTotalTtc instead takes it as the remainder, so that the two totals add up
        /// exactly.
        /// </summary>
        public virtual decimal SousTotalTva
        {
            get { return _sousTotalTva; }
            set { SetProperty(ref _sousTotalTva, value); }
        }

        private decimal _puTtc;
        /// <summary>
        /// Taxed unit price. When Qte is positive it comes from SousTotalTtc / Qte rather than from
        /// PuHt, so it agrees with the rounded line total.
        /// </summary>
        public virtual decimal PuTtc
        {
            get { return _puTtc; }
            set { SetProperty(ref _puTtc, value); }
        }

        private decimal _sousTotalTtc;
        public virtual decimal SousTotalTtc
        {
            get { return _sousTotalTtc; }
            set { SetProperty(ref _sousTotalTtc, value); }
        }

        /// <summary>
        /// Informations sur le produit
        /// </summary>

        private int _produitId;
        public virtual int ProduitId
        {
            get { return _produitId; }
            set { SetProperty(ref _produitId, value); }
        }

        private string _produitCode;
        public virtual string ProduitCode
        {
            get { return _produitCode; }
            set { SetProperty(ref _produitCode, value); }
        }

        private string _produitRef;
        public virtual string ProduitRef
        {
            get { return _produitRef; }
            set { SetProperty(ref _produitRef, value); }
        }

        private string _produitCb;
        public virtual string ProduitCb
        {
            get { return _produitCb; }
            set { SetProperty(ref _produitCb, value); }
        }

        private string _produitDesign;
        public virtual string ProduitDesign
        {
            get { return _produitDesign; }
            set { SetProperty(ref _produitDesign, value); }
        }

        private int _produitOrigId;
        public virtual int ProduitOrigId
        {
            get { return _produitOrigId; }
            set { SetProperty(ref _produitOrigId, value); }
        }

        private int _produitEmplKey;
        public virtual int ProduitEmplKey
        {
            get { return _produitEmplKey; }
            set { SetProperty(ref _produitEmplKey, value); }
        }

        private int _produitFamKey;
        public virtual int ProduitFamKey
        {
            get { return _produitFamKey; }
            set { SetProperty(ref _produitFamKey, value); }
        }

        private int _produitTaxeId;
        public virtual int ProduitTaxeId
        {
            get { return _produitTaxeId; }
            set { SetProperty(ref _produitTaxeId, value); }
        }

        private decimal _produitPrixVente1;
        public virtual decimal ProduitPrixVente1
        {
            get { return _produitPrixVente1; }
            set { SetProperty(ref _produitPrixVente1, value); }
        }

        private decimal _produitPrixVente2;
        public virtual decimal ProduitPrixVente2
        {
            get { return _produitPrixVente2; }
            set { SetProperty(ref _produitPrixVente2, value); }
        }

        private decimal _produitPrixVente3;
        public virtual decimal ProduitPrixVente3
        {
            get { return _produitPrixVente3; }
            set { SetProperty(ref _produitPrixVente3, value); }
        }

        private decimal _produitPrixVente4;
        public virtual decimal ProduitPrixVente4
        {
            get { return _produitPrixVente4; }
            set { SetProperty(ref _produitPrixVente4, value); }
        }

        private decimal _produitPrixVente5;
        public virtual decimal ProduitPrixVente5
        {
            get { return _produitPrixVente5; }
            set { SetProperty(ref _produitPrixVente5, value); }
        }

        private decimal _produitPmp;
        public virtual decimal ProduitPmp
        {
            get { return _produitPmp; }
            set { SetProperty(ref _produitPmp, value); }
        }

        private int _prodStatusKey;
        public virtual int ProdStatusKey
        {
            get { return _prodStatusKey; }
            set { SetProperty(ref _prodStatusKey, value); }
        }

        private int _prodSousFamKey;
        public virtual int ProdSousFamKey
        {
            get { return _prodSousFamKey; }
            set { SetProperty(ref _prodSousFamKey, value); }
        }

        private int _prodMarqueKey;
        public virtual int ProdMarqueKey
        {
            get { return _prodMarqueKey; }
            set { SetProperty(ref _prodMarqueKey, value); }
        }

        private string _prodFullPathPhoto;
        public virtual string ProdFullPathPhoto
        {
            get { return _prodFullPathPhoto; }
            set { SetProperty(ref _prodFullPathPhoto, value); }
        }

        private decimal _lastPrice;
        public virtual decimal LastPrice
        {
            get { return _lastPrice; }
            set { SetProperty(ref _lastPrice, value); }
        }

        private double _lastQte;
        public virtual double LastQte
        {
            get { return _lastQte; }
            set { SetProperty(ref _lastQte, value); }
        }

        private DateTime _lastDate;
        public virtual DateTime LastDate
        {
            get { return _lastDate; }
            set { SetProperty(ref _lastDate, value); }
        }

        private int _promoId;
        public virtual int PromoId
        {
            get { return _promoId; }
            set { SetProperty(ref _promoId, value); }
        }

        /// <summary>
        /// DONNEES TEMPORAIRES POUR LE FRONT
        /// A ne pas stocker et calculer à chaque chargement
        /// </summary>

        private Colisage _colisage;
        public virtual Colisage Colisage
        {
            get { return _colisage; }
            set { SetProperty(ref _colisage, value); }
        }

        private Taxe _taxe;
        /// <summary>
        /// Tax of the line, with Taux as a percentage such as 20; no recompute runs while it is
        /// null.
        /// </summary>
        public virtual Taxe Taxe
        {
            get { return _taxe; }
            set { SetProperty(ref _taxe, value); }
        }

        private bool _isCalculating;

        /// <summary>
        /// Re-entry guard shared by all recomputes. Unlike the other properties, its setter assigns
        /// the field directly and raises no change notification.
        /// </summary>
        public virtual bool Calculating
        {
            get { return _isCalculating; }
            set { _isCalculating = value; }
        }
        
        #endregion

        #region Methods

        
        /// <summary>
        /// Recomputes after the discount percentage is edited: refreshes QteColis, derives the
        /// discount amount rounded to two places, then the discounted price and the totals.
        /// Example: Qte 3, PuHtInit 10.00, RistPourcent 15, Taux 20 gives Rist 1.50, PuHt 8.50,
        /// SousTotalHt 25.50, SousTotalTva 5.10, SousTotalTtc 30.60 and PuTtc 10.20.
        /// </summary>
        public void SetRistPourcent()
        {
            // Checked first, so a call made from inside another recompute leaves every field
            // unchanged.
            if (Calculating) return;

            try
            {
                // The flag is raised before the Taxe check here, so the early return below still
                // passes through finally, which clears it.
                Calculating = true;

                if (Taxe == null)
                {
                    return;
                }

                if (Colisage != null
                )
                {
                    // A Facteur of zero or less skips the division and makes the package count
                    // mirror Qte; otherwise Qte 10 with Facteur 4 gives 2.5.
                    QteColis = Colisage.Facteur > 0 ? Math.Round(Qte / Colisage.Facteur, 2) : Qte;
                }
                else
                {
                    QteColis = Qte;
                }
                Rist = Math.Round((decimal)RistPourcent / 100.0m * PuHtInit, 2);
                PuHt = PuHtInit - Rist;

                // The total is rounded from the full product (3 * 8.50 = 25.50), and the tax is
                // then taken from that rounded total, not summed per unit.
                SousTotalHt = Math.Round((decimal)Qte * PuHt, 2);
                SousTotalTva = Math.Round(
                    Taxe.Taux / 100.0m * SousTotalHt, 2);
                SousTotalTtc = SousTotalHt + SousTotalTva;
                // With no quantity the unit price cannot come from the total, so it is taken from
                // PuHt plus tax instead: PuHt 8.50 at 20% gives 10.20.
                PuTtc = Qte > 0 ? Math.Round(SousTotalTtc / (decimal)Qte, 2) : Math.Round(
                    (100.0m + Taxe.Taux) / 100.0m * PuHt, 2);
            }
            finally
            {
                Calculating = false;
            }
        }

        /// <summary>
        /// Recomputes after the discount amount is edited and derives the percentage from it,
        /// unrounded; e.g. Rist 1.50 on PuHtInit 10.00 gives RistPourcent 15 and PuHt 8.50.
        /// </summary>
        public void SetRist()
        {
            if (Taxe == null)
            {
                return;
            }

            if (Calculating) return;

            try
            {
                Calculating = true;
                if (Colisage != null
                )
                {
                    QteColis = Colisage.Facteur > 0 ? Math.Round(Qte / Colisage.Facteur, 2) : Qte;
                }
                else
                {
                    QteColis = Qte;
                }

                // The percentage divides by PuHtInit, so a base price at or below
                // Constants.Epsilon stops the recompute after QteColis, leaving the other fields
                // as they were.
                if (PuHtInit > Constants.Epsilon)
                {
                    PuHt = PuHtInit - Rist;
                    RistPourcent = (double)(Rist / PuHtInit * 100.0m);

                    SousTotalHt = Math.Round((decimal)Qte * PuHt, 2);
                    SousTotalTva = Math.Round(
                        Taxe.Taux / 100.0m * SousTotalHt, 2);
                    SousTotalTtc = SousTotalHt + SousTotalTva;
                    PuTtc = Qte > 0 ? Math.Round(SousTotalTtc / (decimal)Qte, 2) : Math.Round(
                        (100.0m + Taxe.Taux) / 100.0m * PuHt, 2);
                }

                else
                {
                    return;
                }
            }
            finally
            {
                Calculating = false;
            }

        }

        /// <summary>
        /// Recomputes after the base price is edited, keeping the percentage and rescaling the
        /// amount from it. Unlike SetRistPourcent, Rist is left unrounded here: 15% of 9.99 stores
        /// 1.4985 and a PuHt of 8.5065, and only the total is rounded.
        /// </summary>
        public void SetPuHtInit()
        {
            if (Calculating)
                return;

            if (Taxe == null)
            {
                return;
            }
            
            try
            {
                Calculating = true;

                // Percentages at or below Constants.EpsilonDouble count as no discount, so Rist
                // becomes exactly zero.
                if (RistPourcent > Constants.EpsilonDouble)
                {
                    Rist = (decimal)RistPourcent / 100.0m * PuHtInit;
                    PuHt = PuHtInit - Rist;
                }
                else
                {
                    Rist = decimal.Zero;
                    PuHt = PuHtInit - Rist;
                }

                SousTotalHt = Math.Round((decimal)Qte * PuHt, 2);
                SousTotalTva = Math.Round(
                    SousTotalHt * Taxe.Taux / 100, 2);
                SousTotalTtc = SousTotalHt + SousTotalTva;

                // With a rate of zero or less, the taxed price is copied from PuHt instead of
                // being divided back out of the rounded total.
                if (Taxe.Taux > 0)
                {
                    PuTtc = Qte > 0 ? Math.Round(SousTotalTtc / (decimal)Qte, 2) : Math.Round(
                        (100.0m + Taxe.Taux) /
                        100.0m * PuHt, 2);
                }
                else
                {
                    PuTtc = PuHt;
                }
            }
            finally
            {
                Calculating = false;
            }
        }

        /// <summary>
        /// Recomputes after the discounted price is edited: the discount amount is kept and the
        /// base price is rebuilt as PuHt + Rist, while RistPourcent keeps its old value. Example:
        /// PuHt 9.00 with Rist 1.50 gives PuHtInit 10.50.
        /// </summary>
        public void SetPuHt()
        {
            if (Taxe == null)
            {
                return;
            }

            if (Calculating) return;

            try
            {
                Calculating = true;
                PuHtInit = PuHt + Rist;
                SousTotalHt = Math.Round((decimal)Qte * PuHt, 2);
                SousTotalTva = Math.Round(
                    SousTotalHt * Taxe.Taux / 100, 2);
                SousTotalTtc = SousTotalHt + SousTotalTva;

                if (Taxe.Taux > 0)
                {
                    PuTtc = Qte > 0 ? Math.Round(SousTotalTtc / (decimal)Qte, 2) : Math.Round(
                        (100.0m + Taxe.Taux) / 100.0m * PuHt, 2);
                }
                else
                {
                    PuTtc = PuHt;
                }
            }
            finally
            {
                Calculating = false;
            }
        }

        /// <summary>
        /// Recomputes after the taxed unit price is edited, working backwards from the taxed total
        /// to the untaxed total, the tax and then PuHt. Example: Qte 2, PuTtc 12.00, Taux 20 gives
        /// SousTotalTtc 24.00, SousTotalHt 20.00, SousTotalTva 4.00 and PuHt 10.00. PuHtInit, Rist
        /// and RistPourcent are not touched.
        /// </summary>
        public void SetPuTtc()
        {
            if (Calculating) return;

            if (Taxe == null)
            {
                return;
            }

            try
            {
                Calculating = true;
                // With Qte at zero the taxed total becomes zero, and PuHt is then taken straight
                // from PuTtc below.
                SousTotalTtc = Math.Round((decimal)Qte * PuTtc, 2);
                if (Taxe.Taux > 0)
                {
                    // Removes the tax from the total: 24.00 * 100 / 120 = 20.00.
                    SousTotalHt = Math.Round(100 * SousTotalTtc / (100 + Taxe.Taux), 2);
                    SousTotalTva = Math.Round(
                        Taxe.Taux / 100.0m * SousTotalHt, 2);
                }

                else
                {
                    SousTotalHt = SousTotalTtc;
                    SousTotalTva = decimal.Zero;
                }

                if (Taxe.Taux > 0)
                {
                    PuHt = Qte > 0 ? Math.Round(SousTotalHt / (decimal)Qte, 2) : Math.Round(100.0m * PuTtc / (100.0m + Taxe.Taux), 2);
                }
                else
                {
                    PuHt = PuTtc;
                }

            }
            finally
            {
                Calculating = false;
            }
        }

        /// <summary>
        /// Recomputes after the untaxed line total is edited: adds the tax, then spreads both
        /// totals over Qte to get the unit prices. PuHtInit and Rist are kept and only the
        /// percentage is recalculated from them. Example: SousTotalHt 30.00, Qte 3, Taux 20 gives
        /// SousTotalTva 6.00, SousTotalTtc 36.00, PuHt 10.00 and PuTtc 12.00.
        /// </summary>
        public void SetSousTotalHt()
        {
            if (Taxe == null)
            {
                return;
            }

            if (Calculating) return;

            try
            {
                Calculating = true;
                SousTotalTva = Math.Round(
                    Taxe.Taux / 100.0m * SousTotalHt, 2);
                if (Taxe.Taux > 0)
                {
                    SousTotalTtc = SousTotalHt + SousTotalTva;
                }
                else
                {
                    SousTotalTtc = SousTotalHt;

                }

                if (Qte > 0)
                {
                    PuHt = Math.Round(SousTotalHt / (decimal)Qte, 2);
                    PuTtc = Math.Round(SousTotalTtc / (decimal)Qte, 2);
                    // A discount at or below Constants.Epsilon counts as none, so the percentage
                    // becomes zero without dividing by PuHtInit.
                    if (Rist > Constants.Epsilon)
                    {
                        RistPourcent = (double)(100.0m * Rist / PuHtInit);
                    }

                    else
                    {
                        RistPourcent = 0;
                    }
                }
                else
                {
                    // Without a positive quantity no unit price can be taken from a total, so
                    // prices and discount are cleared while the entered totals stay.
                    PuHt = decimal.Zero;
                    PuHtInit = decimal.Zero;
                    PuTtc = decimal.Zero;
                    RistPourcent = 0;
                    Rist = decimal.Zero;
                }
            }
            finally
            {
                Calculating = false;
            }
        }

        /// <summary>
        /// Recomputes after the taxed line total is edited and splits it into the untaxed total and
        /// the tax. Any discount is dropped: Rist and RistPourcent become zero and PuHtInit equals
        /// the new PuHt. Example: SousTotalTtc 36.00, Qte 3, Taux 20 gives SousTotalHt 30.00,
        /// SousTotalTva 6.00, PuHt 10.00 and PuTtc 12.00.
        /// </summary>
        public void SetSousTotalTtc()
        {
            if (Taxe == null)
            {
                return;
            }

            if (Calculating) return;

            try
            {
                Calculating = true;
                if (Taxe.Taux > 0)
                {
                    SousTotalHt = Math.Round(100.0m * SousTotalTtc / (100.0m + Taxe.Taux), 2);
                    // The tax is the remainder rather than a rate product, so both parts always
                    // add up to the total that was entered.
                    SousTotalTva = SousTotalTtc - SousTotalHt;
                }
                else
                {
                    SousTotalHt = SousTotalTtc;
                    SousTotalTva = decimal.Zero;
                }

                if (Qte > 0)
                {
                    PuHt = Math.Round(SousTotalHt / (decimal)Qte, 2);
                    Rist = decimal.Zero;
                    RistPourcent = 0;
                    PuHtInit = PuHt + Rist;
                    PuTtc = Math.Round(SousTotalTtc / (decimal)Qte, 2);
                }
                else
                {
                    PuHt = decimal.Zero;
                    PuHtInit = decimal.Zero;
                    PuTtc = decimal.Zero;
                    Rist = decimal.Zero;
                    RistPourcent = 0;
                }
            }
            finally
            {
                Calculating = false;
            }
        }

        /// <summary>
        /// Recomputes after the quantity is edited. The promotion may change the unit price, so it
        /// is applied before the discount and the subtotals, as in SetQteColis.
        /// </summary>
        public void SetQte(bool usePromo)
        {
            if (Taxe == null)
            {
                return;
            }

            if (Calculating) return;

            try
            {
                Calculating = true;
                // The conversion runs first, so QteColis follows the edited Qte before any price
                // work.
                if (Colisage != null
                )
                {
                    QteColis = Colisage.Facteur > 0 ? Math.Round(Qte / Colisage.Facteur, 2) : Qte;
                }
                else
                {
                    QteColis = Qte;
                }

                //On applique la promotion au PU
                PromoHlpr.ApplyPromo(this, usePromo);

                // The discount is rebuilt from RistPourcent and the PuHtInit left by the promotion
                // step above, so the discount is applied on top of whatever that step set.
                if (RistPourcent > Constants.EpsilonDouble)
                {
                    Rist = (decimal)RistPourcent / 100.0m * PuHtInit;
                    PuHt = PuHtInit - Rist;
                }
                else
                {
                    Rist = decimal.Zero;
                    PuHt = PuHtInit - Rist;
                }

                // As in SetRistPourcent, the rounded untaxed total drives the tax, and PuTtc is
                // taken from the taxed total when Qte is positive.
                SousTotalHt = Math.Round((decimal)Qte * PuHt, 2);
                SousTotalTva = Math.Round(
                    Taxe.Taux / 100.0m * SousTotalHt, 2);
                SousTotalTtc = SousTotalHt + SousTotalTva;
                PuTtc = Qte > 0 ? Math.Round(SousTotalTtc / (decimal)Qte, 2) : Math.Round(
                    (100.0m + Taxe.Taux) / 100.0m * PuHt, 2);
            }
            finally
            {
                Calculating = false;
            }
        }

        /// <summary>
        /// Recomputes after the package count is edited: rebuilds Qte as Facteur * QteColis (2
        /// packages of 6 give 12 units), or copies it when there is no Colisage, then applies the
        /// promotion and the discount as SetQte does.
        /// </summary>
        public void SetQteColis(bool usePromo)
        {
            if (Calculating) return;

            try
            {
                Calculating = true;
                if (Taxe == null)
                {
                    return;
                }

                if (Colisage != null)
                {
                    // A Colisage whose Facteur is zero or negative throws; Qte keeps its old value
                    // and finally still clears the flag.
                    if (Colisage.Facteur > 0)
                    {
                        Qte = Colisage.Facteur * QteColis;
                    }

                    else
                    {
                        throw new Exception("Le colisage ne peut pas être null pour cette opération");
                    }
                }
                else
                {
                    Qte = QteColis;
                }

                //On applique la promotion au PU
                PromoHlpr.ApplyPromo(this, usePromo);

                if (RistPourcent > Constants.EpsilonDouble)
                {
                    Rist = (decimal)RistPourcent / 100.0m * PuHtInit;
                    PuHt = PuHtInit - Rist;
                }
                else
                {
                    Rist = decimal.Zero;
                    PuHt = PuHtInit - Rist;
                }

                // A zero or negative quantity clears the three totals but still prices the unit
                // from PuHt, e.g. PuHt 8.50 at 20% gives PuTtc 10.20.
                if (Qte > 0)
                {
                    SousTotalHt = Math.Round((decimal)Qte * PuHt, 2);
                    SousTotalTva = Math.Round(
                        Taxe.Taux / 100.0m * SousTotalHt, 2);
                    SousTotalTtc = SousTotalHt + SousTotalTva;
                    PuTtc = Math.Round(SousTotalTtc /
                                       (decimal)Qte, 2);

                }
                else
                {
                    SousTotalHt = decimal.Zero;
                    SousTotalTtc = decimal.Zero;
                    SousTotalTva = decimal.Zero;
                    PuTtc = Math.Round((100.0m + Taxe.Taux) / 100.0m * PuHt, 2);
                }
            }
            finally
            {
                Calculating = false;
            }
        }

        /// <summary>
        /// Runs the quantity-based recompute, passing the flag through unchanged as usePromo to
        /// SetQte and on to PromoHlpr.ApplyPromo.
        /// </summary>
        public void Calc(bool typeUsePvs)
        {
            SetQte(typeUsePvs);
        }
        #endregion
    }
}
