/*
 * Bindable document entity holding a Tiers, a list of PieceDetail lines and the totals derived
 * from them, with every setter going through Prism's SetProperty so bound views refresh.
 * CalcTotals sums the lines, applies the RistPourcent discount and adds a Timbre bounded by rates
 * pushed in through SetTauxTimbre and SetMaxTauxTimbre. ExtraCalc then combines Net, Versement and
 * the Tiers balance into Reste and the solde fields. Callers set Details, ModePaiement and both
 * timbre rates before CalcTotals, run ExtraCalc after it, and recompute after Remove or ClearAll,
 * which do not.
 */
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;
using Qualatra.Core.Helpers;

namespace Qualatra.Core.Entities
{
    public class Piece : BindableBase, Interfaces.IEntityEx, Interfaces.ISentable, Interfaces.IVendeurAware
    {
        private int id;
        private int pieceOrigKey;
        private DateTime date;
        private string label;
        private PieceType type;
        private Tiers tiers;
        private IList<PieceDetail> details;
        private double ristPourcent;
        private decimal rist;
        private decimal ristTtc;
        private decimal totalHtInit;
        private decimal totalHt;
        private decimal totalTvaInit;
        private decimal totalTva;
        private decimal totalTtc;
        private decimal timbre;
        private decimal net;
        private decimal versement;
        private decimal reste;
        private string latitude;
        private string longitude;
        private DateTime pieceDateTime;
        private int vendeurId;
        private bool isSynchronized;
        private bool isLivree;
        private bool isSent;
        private int cmdId;
        private Mode modePaiement;
        private bool isChrgDechrg;
        private bool isApproved;
        private decimal ancienSolde;
        private decimal soldeGlobal;
        private decimal nouveauSolde;
        private bool reVisit;
        private string motif;

        public Piece()
        {
            PropertyChanged += Piece_PropertyChanged;
        }

        private void Piece_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            
        }

        public virtual int Id { get => id; set => SetProperty(ref id, value); }

        public virtual int PieceOrigKey { get => pieceOrigKey; set => SetProperty(ref pieceOrigKey, value); }

        public virtual DateTime Date { get => date; set => SetProperty(ref date, value); }

        public virtual string Label { get => label; set => SetProperty(ref label, value); }

        public virtual PieceType Type { get => type; set => SetProperty(ref type, value); }

        public virtual Tiers Tiers { get => tiers; set => SetProperty(ref tiers, value); }

        public virtual IList<PieceDetail> Details { get => details; set => SetProperty(ref details, value); }

        public virtual  double RistPourcent { get => ristPourcent; set => SetProperty(ref ristPourcent, value); }

        public virtual decimal Rist { get => rist; set => SetProperty(ref rist, value); }

        public virtual decimal RistTtc { get => ristTtc; set => SetProperty(ref ristTtc, value); }

        /// <summary>
        /// Filled by CalcTotals with the sum of line SousTotalHt before the discount; TotalTvaInit
        /// is the matching TVA sum.
        /// </summary>
        public virtual decimal TotalHtInit { get => totalHtInit; set => SetProperty(ref totalHtInit, value); }

        public virtual decimal TotalHt { get => totalHt; set => SetProperty(ref totalHt, value); }

        public virtual decimal TotalTvaInit { get => totalTvaInit; set => SetProperty(ref totalTvaInit, value); }

        public virtual decimal TotalTva { get => totalTva; set => SetProperty(ref totalTva, value); }

        public virtual decimal TotalTtc { get => totalTtc; set => SetProperty(ref totalTtc, value); }

        public virtual decimal Timbre { get => timbre; set => SetProperty(ref timbre, value); }

        public virtual decimal Net { get => net; set => SetProperty(ref net, value); }

        public virtual decimal Versement { get => versement; set => SetProperty(ref versement, value); }
    
        public virtual decimal Reste { get => reste; set => SetProperty(ref reste, value); }

        public virtual string Latitude { get => latitude; set => SetProperty(ref latitude, value); }

        public virtual string Longitude { get => longitude; set => SetProperty(ref longitude, value); }

        public virtual DateTime PieceDateTime { get => pieceDateTime; set => SetProperty(ref pieceDateTime, value); }
        
        public virtual int VendeurId { get => vendeurId; set => SetProperty(ref vendeurId, value); }

        public virtual bool IsSynchronized { get => isSynchronized; set => SetProperty(ref isSynchronized, value); }

        public virtual bool IsLivree { get => isLivree; set => SetProperty(ref isLivree, value); }
        public virtual bool IsSent { get => isSent; set => SetProperty(ref isSent, value); }
        public virtual int CmdId { get => cmdId; set => SetProperty(ref cmdId, value); }

        public virtual Mode ModePaiement { get => modePaiement; set => SetProperty(ref modePaiement, value); }

        public virtual bool IsChrgDechrg { get => isChrgDechrg; set => SetProperty(ref isChrgDechrg, value); }

        public virtual bool IsApproved { get => isApproved; set => SetProperty(ref isApproved, value); }

        public virtual decimal AncienSolde { get => ancienSolde; set => SetProperty(ref ancienSolde, value); }
        public virtual decimal SoldeGlobal { get => soldeGlobal; set => SetProperty(ref soldeGlobal, value); }

        /// <summary>
        /// Not bindable or exposed, so it is set only through SetTauxTimbre; left at 0, CalcTotals
        /// computes a Timbre of 0.
        /// </summary>
        decimal tauxTimbre;
        public void SetTauxTimbre(decimal val)
        {
            tauxTimbre = val;
        }
        /// <summary>
        /// Caps the computed stamp; left at 0, any positive stamp is cut down to 0, so it must be
        /// set along with the rate.
        /// </summary>
        decimal maxTauxTimbre;
        public void SetMaxTauxTimbre(decimal val)
        {
            maxTauxTimbre = val;
        }

        public virtual decimal NouveauSolde { get => nouveauSolde; set => SetProperty(ref nouveauSolde, value); }


        public virtual bool ReVisit { get => reVisit; set => SetProperty(ref reVisit, value); }
        
        public virtual string Motif { get => motif; set => SetProperty(ref motif, value); }


        /// <summary>
        /// Recomputes the totals from Details and overwrites the current values; callers must
        /// invoke it themselves after changing lines or RistPourcent.
        /// </summary>
        public void CalcTotals()
        {
            // Here Net just copies the existing TotalTtc; lines are not summed, and the other
            // totals keep whatever values were last set.
            if (IsChrgDechrg)
            {
                Net = TotalTtc;
                return;
            }

            // Details must be non-null; a null list makes ToList throw ArgumentNullException,
            // while an empty list yields all-zero totals.
            var details = Details.ToList();
            TotalHtInit = details.Sum(a => a.SousTotalHt);
            // Turns the percentage into a factor, e.g. RistPourcent 10 gives x = 0.1.
            decimal x = (decimal)RistPourcent / new decimal(100);

            // Example: lines summing to HT 200, TVA 38 and TTC 238 with x = 0.1 give TotalHt 180,
            // Rist 20, TotalTva 34.2, TotalTtc 214.2 and RistTtc 23.8.
            TotalHt = TotalHtInit * (decimal.One - x);
            Rist = x * TotalHtInit;
            TotalTvaInit = details.Sum(a => a.SousTotalTva);
            var tvaRist = details.Sum(a => a.SousTotalTva);
            TotalTva = tvaRist * (decimal.One - x);
            TotalTtc = details.Sum(a => a.SousTotalTtc) * (decimal.One - x);
            RistTtc = (TotalHtInit + TotalTvaInit) * x;
            // This check runs after the totals above are already written, so a null ModePaiement
            // leaves them updated while Timbre and Net stay unchanged.
            if (ModePaiement == null) throw new ArgumentNullException(Constants.DataCannotBeNull + Constants.ModePaiementText);
            if (ModePaiement.CalcTimbre)
            {
                // Example: tauxTimbre 1 on TotalTtc 214.2 gives 2.142; under a 2500 cap it stays,
                // and rounding gives Timbre 2. Math.Round on a decimal rounds midpoints to even,
                // so 2.5 becomes 2.
                var stamp = TotalTtc * (tauxTimbre / 100);
                if (stamp > maxTauxTimbre) stamp = maxTauxTimbre;
                Timbre = Math.Round(stamp, 0);
            }
            else Timbre = new decimal(0.0);

            // Net is TotalTtc plus the rounded Timbre, e.g. 214.2 + 2 = 216.2.
            Net = TotalTtc + Timbre;
        }

        /// <summary>
        /// Reads Net, so it belongs after CalcTotals. It changes nothing without a Tiers; with a
        /// Tiers, Type must be non-null.
        /// </summary>
        public void ExtraCalc()
        {
            if (Tiers is null) return;
            if (Type.IsCalcSoldeTiers)
            {
                // AncienSolde reverses this piece out of Tiers.Solde, treating that balance as
                // already including it, which is why NouveauSolde is simply Tiers.Solde. Example:
                // Solde 500, Net 214, Versement 100 gives Reste 114, AncienSolde 386 for
                // Tiers.Type 1 and 614 otherwise, with NouveauSolde 500.
                Reste = Net - Versement;
                if (Tiers.Type == 1) AncienSolde = Tiers.Solde - Net + Versement;
                else AncienSolde = Tiers.Solde + Net - (Versement);
                   
                NouveauSolde = Tiers.Solde;
            }
        }

        /// <summary>
        /// A null Details throws. A detail not in the list is ignored because the result of Remove
        /// is dropped, and totals are not recomputed.
        /// </summary>
        public void Remove(PieceDetail detail)
        {
            if(Details.Any()) Details.Remove(detail);
        }

        /// <summary>
        /// Empties the lines in place without resetting any total; CalcTotals must run again to
        /// zero them.
        /// </summary>
        public void ClearAll()
        {
            if (Details.Any()) Details.Clear();
        }

        /// <summary>
        /// Returns true only when Tiers changes. A null argument keeps the current Tiers, and a
        /// different instance with the same Id is rejected, so the existing object stays.
        /// </summary>
        public bool SetTiers(Tiers tiers)
        {
            if (tiers is null) return false;
            if (Tiers is null) Tiers = tiers;
            else
            {
                if (tiers.Id == Tiers.Id) return false;
                Tiers = tiers;
            }
            return true;
        }
    }
}
