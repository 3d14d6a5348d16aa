/*
 * Computes the figures shown on the statistics page and exposes them as change-notifying
 * properties: counts and money totals for tiers, pieces, orders, loading moves, products,
 * transactions and visits, all read through the data service. A refresh can start from page
 * initialization, from the refresh command or from a change of the period flag. It shows a loading
 * indicator and runs LoadStats on a thread-pool thread. LoadStats first zeroes every figure, then
 * each Load method sets counts and adds sums through per-item helpers, and a final step derives
 * the cash total. When the period is enabled, date-bearing queries keep only items from StartDate
 * through the end of EndDate, while tiers and product figures ignore the period.
 */
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Qualatra.Core.Entities;
using Qualatra.Core.Extensions;
using Qualatra.Core.Helpers;
using Qualatra.Core.Services.Data;
using Qualatra.Infrastructure.Interfaces;
using Qualatra.Infrastructure.ViewModels;

namespace Qualatra.ViewModels
{
    /// <summary>
    /// Statistics page view model.
    /// </summary>
    public class StatistiquesPageViewModel : NavigationViewModel
    {
        /// <summary>
        /// Type codes the queries compare with: tiers and visit types, transaction directions and
        /// piece type ids.
        /// </summary>
        private const int ClientType = (int)Constants.TiersTypeEnum.Clis;
        private const int FournisseurType = (int)Constants.TiersTypeEnum.Frns;
        private const int EncaissementType = (int)Constants.TransactType.Enc;
        private const int DecaissementType = (int)Constants.TransactType.Dec;
        private const int BlTypeId = (int)Constants.EnumPieceType.Livraison;
        private const int BccTypeId = (int)Constants.EnumPieceType.CommandeClient;
        /// <summary>
        /// A coordinate stored as this text counts like a missing one when tiers are split into
        /// positioned and not positioned.
        /// </summary>
        private const string UnsetCoordinate = "UNSET";

        private int clisCount;
        private int tiersPositioned;
        private int tiersNotPositioned;
        private int tiersCount;
        /// <summary>
        /// Sum of the tiers balances above zero; soldesNegatifs sums all the others, so it is zero
        /// or negative.
        /// </summary>
        private decimal soldesPositifs;
        private decimal soldesNegatifs;
        private int blCount;
        private int bccCount;
        private int chrgmntCount;
        private int dechrgmntCount;
        private decimal blChiffreAffaire;
        private decimal bccChiffreAffaire;
        private int produitNonDisponible;
        private int produitDisponible;
        private decimal stockValue;
        private decimal totalEnc;
        private decimal totalDec;
        private int nbrVisites;
        private int nbrCmdsSynch;
        private int nbrCmdsLivrees;
        private int nbrCmdsNonLivrees;
        private int visitesClis;
        private int visitesFrns;
        /// <summary>
        /// Across delivery notes, totalRglts sums Versement and totalRestes sums Net minus
        /// Versement.
        /// </summary>
        private decimal totalRglts;
        private decimal totalRestes;
        /// <summary>
        /// Set only by ComputeTotalEspece, as TotalRglts plus TotalEnc.
        /// </summary>
        private decimal totalEspece;
        private int nbrPiecesSynchronisees;
        /// <summary>
        /// Counts detail lines rather than pieces; see CountPvInfPmp.
        /// </summary>
        private int pceWithPvInfPmpCount;
        private int nbrPiecesNonSynchronisees;
        private DateTime? startDate;
        private DateTime? endDate;
        private bool isPeriodEnabled;
        private readonly IDataService dataService;
        private readonly INotifUserService notifUserService;
        private DelegateCommand refreshStatsCommand;

        public int ClisCount
        {
            get => clisCount;
            set => SetProperty(ref clisCount, value);
        }

        public int TiersPositioned
        {
            get => tiersPositioned;
            set => SetProperty(ref tiersPositioned, value);
        }

        public int TiersNotPositioned
        {
            get => tiersNotPositioned;
            set => SetProperty(ref tiersNotPositioned, value);
        }

        public int TiersCount
        {
            get => tiersCount;
            set => SetProperty(ref tiersCount, value);
        }

        public decimal SoldesPositifs
        {
            get => soldesPositifs;
            set => SetProperty(ref soldesPositifs, value);
        }

        public decimal SoldesNegatifs
        {
            get => soldesNegatifs;
            set => SetProperty(ref soldesNegatifs, value);
        }

        public int BlCount
        {
            get => blCount;
            set => SetProperty(ref blCount, value);
        }

        public int BccCount
        {
            get => bccCount;
            set => SetProperty(ref bccCount, value);
        }

        public int ChrgmntCount
        {
            get => chrgmntCount;
            set => SetProperty(ref chrgmntCount, value);
        }

        public int DechrgmntCount
        {
            get => dechrgmntCount;
            set => SetProperty(ref dechrgmntCount, value);
        }

        public decimal BlChiffreAffaire
        {
            get => blChiffreAffaire;
            set => SetProperty(ref blChiffreAffaire, value);
        }

        public decimal BccChiffreAffaire
        {
            get => bccChiffreAffaire;
            set => SetProperty(ref bccChiffreAffaire, value);
        }

        public int ProduitNonDisponible
        {
            get => produitNonDisponible;
            set => SetProperty(ref produitNonDisponible, value);
        }

        public int ProduitDisponible
        {
            get => produitDisponible;
            set => SetProperty(ref produitDisponible, value);
        }

        public decimal StockValue
        {
            get => stockValue;
            set => SetProperty(ref stockValue, value);
        }

        public decimal TotalEnc
        {
            get => totalEnc;
            set => SetProperty(ref totalEnc, value);
        }

        public decimal TotalDec
        {
            get => totalDec;
            set => SetProperty(ref totalDec, value);
        }

        public int NbrVisites
        {
            get => nbrVisites;
            set => SetProperty(ref nbrVisites, value);
        }

        public int NbrCmdsSynch
        {
            get => nbrCmdsSynch;
            set => SetProperty(ref nbrCmdsSynch, value);
        }

        public int NbrCmdsLivrees
        {
            get => nbrCmdsLivrees;
            set => SetProperty(ref nbrCmdsLivrees, value);
        }

        public int NbrCmdsNonLivrees
        {
            get => nbrCmdsNonLivrees;
            set => SetProperty(ref nbrCmdsNonLivrees, value);
        }

        public int VisitesClis
        {
            get => visitesClis;
            set => SetProperty(ref visitesClis, value);
        }

        public int VisitesFrns
        {
            get => visitesFrns;
            set => SetProperty(ref visitesFrns, value);
        }

        public decimal TotalRglts
        {
            get => totalRglts;
            set => SetProperty(ref totalRglts, value);
        }

        public decimal TotalRestes
        {
            get => totalRestes;
            set => SetProperty(ref totalRestes, value);
        }

        public decimal TotalEspece
        {
            get => totalEspece;
            set => SetProperty(ref totalEspece, value);
        }

        public int NbrPiecesSynchronisees
        {
            get => nbrPiecesSynchronisees;
            set => SetProperty(ref nbrPiecesSynchronisees, value);
        }

        public int PceWithPvInfPmpCount
        {
            get => pceWithPvInfPmpCount;
            set => SetProperty(ref pceWithPvInfPmpCount, value);
        }

        public int NbrPiecesNonSynchronisees
        {
            get => nbrPiecesNonSynchronisees;
            set => SetProperty(ref nbrPiecesNonSynchronisees, value);
        }

        public DateTime? StartDate
        {
            get => startDate;
            set => SetProperty(ref startDate, value);
        }

        public DateTime? EndDate
        {
            get => endDate;
            set => SetProperty(ref endDate, value);
        }

        /// <summary>
        /// The day after EndDate, so a period ends with the whole of its end day.
        /// </summary>
        private DateTime? EndOfPeriod => EndDate?.Date.AddDays(1);

        public bool IsPeriodEnabled
        {
            get => isPeriodEnabled;
            // A change of the flag triggers a refresh; the same value written back by the period
            // view's two-way binding does not, so two refreshes never add into the same totals.
            // When enabled, a missing bound defaults to today, so the range covers a single day
            // until the user picks dates.
            set
            {
                if (!SetProperty(ref isPeriodEnabled, value)) return;
                if (value)
                {
                    // Reads the backing fields, so a bound the user already chose stays as it was.
                    StartDate = startDate ?? DateTime.Today;
                    EndDate = endDate ?? DateTime.Today;
                }
                RefreshStats();
            }
        }

        /// <summary>
        /// Takes the data and notification services from the dependency aggregate; no data is read
        /// until Initialize runs.
        /// </summary>
        public StatistiquesPageViewModel(IDependencyAg dependencyAg)
            : base(dependencyAg.NavigationService, dependencyAg.AppSettings)
        {
            Title = Constants.TitleStats;
            dataService = dependencyAg.DataService;
            notifUserService = dependencyAg.NotifUserService;
        }

        /// <summary>
        /// The command is created on the first read and the same instance is returned afterwards.
        /// </summary>
        public DelegateCommand RefreshStatsCommand =>
            refreshStatsCommand ?? (refreshStatsCommand = new DelegateCommand(RefreshStats));

        /// <summary>
        /// Loads the figures once when the page is first navigated to.
        /// </summary>
        protected override void Initialize(INavigationParameters parameters)
        {
            RefreshStats();
        }

        /// <summary>
        /// Needed before each load because the Add helpers build the sums with +=; without it a
        /// second refresh would add onto the previous totals. The period settings are left as they
        /// are.
        /// </summary>
        private void ResetStats()
        {
            ClisCount = 0;
            BlCount = 0;
            BccCount = 0;
            PceWithPvInfPmpCount = 0;
            ChrgmntCount = 0;
            DechrgmntCount = 0;
            BlChiffreAffaire = 0.0m;
            BccChiffreAffaire = 0.0m;
            ProduitNonDisponible = 0;
            StockValue = 0m;
            ProduitDisponible = 0;
            TotalDec = 0.0m;
            TotalEnc = 0.0m;
            NbrVisites = 0;
            NbrCmdsLivrees = 0;
            NbrCmdsNonLivrees = 0;
            NbrCmdsSynch = 0;
            VisitesClis = 0;
            VisitesFrns = 0;
            TotalRglts = 0m;
            TotalRestes = 0m;
            TotalEspece = 0m;
            NbrPiecesSynchronisees = 0;
            SoldesPositifs = 0m;
            SoldesNegatifs = 0m;
            NbrPiecesNonSynchronisees = 0;
            TiersCount = 0;
            TiersPositioned = 0;
            TiersNotPositioned = 0;
        }

        /// <summary>
        /// Callers cannot await this method and return as soon as the background load starts. The
        /// loading indicator is disposed only after LoadStats finishes, and since LoadStats runs on
        /// a thread-pool thread, every property change notification it raises comes from that
        /// thread.
        /// </summary>
        public async void RefreshStats()
        {
            using (notifUserService.DisplayLoading(Constants.LoadingMessage))
            {
                await Task.Run(() => LoadStats());
            }
        }

        /// <summary>
        /// Must run after LoadPiecesStats and LoadTransactStats, whose totals it reads; for
        /// example, TotalRglts 300 and TotalEnc 200 give 500.
        /// </summary>
        private void ComputeTotalEspece()
        {
            TotalEspece = TotalRglts + TotalEnc;
        }

        /// <summary>
        /// TiersCount comes from an unfiltered count. The positioned and not-positioned predicates
        /// are exact negations of each other, so each tiers lands in exactly one of them and the
        /// two counts sum to TiersCount. Balances from every tiers go to AddTiersSolde.
        /// </summary>
        private void LoadTiersStats()
        {
            TiersCount = dataService.ItemsCount<Tiers>();
            TiersPositioned = dataService.ItemsCount<Tiers>(t =>
                t.Latitude != null && t.Latitude != UnsetCoordinate &&
                t.Longitude != null && t.Longitude != UnsetCoordinate);
            TiersNotPositioned = dataService.ItemsCount<Tiers>(t =>
                t.Latitude == null || t.Latitude == UnsetCoordinate ||
                t.Longitude == null || t.Longitude == UnsetCoordinate);
            ClisCount = dataService.ItemsCount<Tiers>(t => t.Type == ClientType);
            dataService.GetAll<Tiers>().ForEach(AddTiersSolde);
        }

        private void LoadTransactStats()
        {
            // Starts from an always-true predicate so the optional date condition can be And-ed
            // onto it; with the period off, every transaction is read.
            var predicate = PredicateBuilder.True<Transact>();
            if (IsPeriodEnabled)
            {
                // The start bound is inclusive and the end bound covers the whole end day, so a
                // single-day range (start = end = today) matches every transaction of that day.
                predicate = PredicateBuilder.And(predicate, t => t.Date >= StartDate && t.Date < EndOfPeriod);
            }

            var transacts = dataService.Get<Transact>(predicate, false);
            // When the service returns null, the transaction totals stay at the zero set by
            // ResetStats.
            if (transacts == null)
            {
                return;
            }
            transacts.ForEach(AddTransact);
        }

        private void LoadVisitesStats()
        {
            // Period filters shared by the three visit counts; with the period off the list stays
            // empty and every visit is counted.
            var filters = new List<Expression<Func<Visite, bool>>>();
            if (IsPeriodEnabled)
            {
                filters.Add(v => v.Date >= StartDate);
                filters.Add(v => v.Date < EndOfPeriod);
            }
            NbrVisites = dataService.Count<Visite>(filters);

            // Each type count builds its own list from the shared period filters, so adding the
            // type condition here leaves filters unchanged for the supplier count below.
            var clisFilters = new List<Expression<Func<Visite, bool>>>();
            clisFilters.AddAll(filters, false);
            clisFilters.Add(v => v.Type == ClientType);
            VisitesClis = dataService.Count<Visite>(clisFilters);

            var frnsFilters = new List<Expression<Func<Visite, bool>>>();
            frnsFilters.AddAll(filters, false);
            frnsFilters.Add(v => v.Type == FournisseurType);
            VisitesFrns = dataService.Count<Visite>(frnsFilters);
        }

        private void LoadChargementStats()
        {
            // Only pieces flagged IsChrgDechrg are counted; the piece type's IsEntree or IsSortie
            // then decides which of the two counts a piece goes to.
            var filters = new List<Expression<Func<Piece, bool>>>();
            filters.Add(p => p.IsChrgDechrg);
            if (IsPeriodEnabled)
            {
                filters.Add(p => p.Date >= StartDate);
                filters.Add(p => p.Date < EndOfPeriod);
            }

            var chrgFilters = new List<Expression<Func<Piece, bool>>>();
            chrgFilters.Add(p => p.Type.IsEntree);
            chrgFilters.AddAll(filters, false);
            // The p.Type expression is passed alongside the filters because those filters read the
            // piece's type.
            ChrgmntCount = dataService.Count<Piece>(chrgFilters, new Expression<Func<Piece, object>>[] { p => p.Type });

            var dechrgFilters = new List<Expression<Func<Piece, bool>>>();
            dechrgFilters.Add(p => p.Type.IsSortie);
            dechrgFilters.AddAll(filters, false);
            DechrgmntCount = dataService.Count<Piece>(dechrgFilters, new Expression<Func<Piece, object>>[] { p => p.Type });
        }

        /// <summary>
        /// Delivery notes feed BlCount, BlChiffreAffaire and the payment totals. Unsynchronized
        /// customer orders feed the BCC figures. Pieces of every type in the period are split by
        /// IsSent. Synchronized customer orders are counted and then split by IsLivree.
        /// </summary>
        private void LoadPiecesStats()
        {
            // Delivery notes.
            var blPredicate = PredicateBuilder.True<Piece>();
            if (IsPeriodEnabled)
            {
                blPredicate = PredicateBuilder.And(blPredicate, p => p.Date >= StartDate && p.Date < EndOfPeriod);
            }
            blPredicate = PredicateBuilder.And(blPredicate, p => p.Type.Id == BlTypeId);

            // ToList materializes the matches, so BlCount and the revenue sum come from the same
            // set of delivery notes.
            var bls = dataService.Get<Piece>(blPredicate, false).ToList();
            if (bls != null)
            {
                BlCount = bls.Count;
                bls.ForEach(AddBlChiffreAffaire);
            }
            // Each delivery note matching blPredicate adds its Versement to TotalRglts and its
            // unpaid remainder to TotalRestes; for example, Net 100 with Versement 60 adds 60 and
            // 40.
            dataService.Get<Piece>(blPredicate, false).ForEach(AddReglement);

            // Customer orders not yet synchronized.
            var bccPredicate = PredicateBuilder.And(PredicateBuilder.True<Piece>(), p => p.Type.Id == BccTypeId && !p.IsSynchronized);
            if (IsPeriodEnabled)
            {
                bccPredicate = PredicateBuilder.And(bccPredicate, p => p.Date >= StartDate && p.Date < EndOfPeriod);
            }

            // Unsynchronized customer orders within the period, if enabled; their Net values sum
            // into BccChiffreAffaire.
            var bccs = dataService.Get<Piece>(bccPredicate, false).ToList();
            if (bccs != null)
            {
                BccCount = bccs.Count;
                bccs.ForEach(AddBccChiffreAffaire);
            }

            // Sent pieces.
            var sentPredicate = PredicateBuilder.True<Piece>();
            if (IsPeriodEnabled)
            {
                sentPredicate = PredicateBuilder.And(sentPredicate, p => p.Date >= StartDate && p.Date < EndOfPeriod);
            }
            // There is no type condition here, so every piece in the period adds to exactly one of
            // the synchronized or unsynchronized counts.
            dataService.Get<Piece>(sentPredicate, false).ForEach(CountSynchronisation);

            // Synchronized orders.
            var cmdsPredicate = PredicateBuilder.True<Piece>();
            if (IsPeriodEnabled)
            {
                cmdsPredicate = PredicateBuilder.And(cmdsPredicate, p => p.Date >= StartDate && p.Date < EndOfPeriod);
            }
            cmdsPredicate = PredicateBuilder.And(cmdsPredicate, p => p.Type.Id == BccTypeId && p.IsSynchronized);

            NbrCmdsSynch = dataService.ItemsCount<Piece>(cmdsPredicate);
            // Both split counts extend cmdsPredicate with opposite IsLivree conditions, so
            // NbrCmdsLivrees plus NbrCmdsNonLivrees equals NbrCmdsSynch.
            NbrCmdsLivrees = dataService.ItemsCount<Piece>(PredicateBuilder.And(cmdsPredicate, p => p.IsLivree));
            NbrCmdsNonLivrees = dataService.ItemsCount<Piece>(PredicateBuilder.And(cmdsPredicate, p => !p.IsLivree));
        }

        /// <summary>
        /// Reads only pieces whose type has UsePvs set, together with their type, within the period
        /// when it is enabled; CountPvInfPmp then counts their detail lines.
        /// </summary>
        private void LoadPvInfPmpStats()
        {
            var filters = new List<Expression<Func<Piece, bool>>>();
            filters.Add(p => p.Type.UsePvs);
            if (IsPeriodEnabled)
            {
                filters.Add(p => p.Date >= StartDate && p.Date < EndOfPeriod);
            }

            dataService.GetWithInclude<Piece>(filters, new Expression<Func<Piece, object>>[] { p => p.Type })
                .ToList()
                .ForEach(CountPvInfPmp);
        }

        /// <summary>
        /// A quantity at or below zero counts as unavailable and one above zero as available, so
        /// every product falls in exactly one count. Stock value sums only available products, so
        /// negative quantities never reduce it.
        /// </summary>
        private void LoadProduitsStats()
        {
            ProduitNonDisponible = dataService.ItemsCount<Produit>(p => p.Qte <= 0d);
            ProduitDisponible = dataService.ItemsCount<Produit>(p => p.Qte > 0d);
            dataService.Get<Produit>(p => p.Qte > 0d, false).ForEach(AddStockValue);
        }

        /// <summary>
        /// ResetStats must come first and ComputeTotalEspece last. The loaders in between each
        /// write their own figures, so their relative order does not change the results.
        /// </summary>
        private void LoadStats()
        {
            ResetStats();
            LoadPiecesStats();
            LoadPvInfPmpStats();
            LoadChargementStats();
            LoadProduitsStats();
            LoadTransactStats();
            LoadVisitesStats();
            LoadTiersStats();
            ComputeTotalEspece();
        }

        /// <summary>
        /// A balance above zero goes to SoldesPositifs, and zero or negative balances go to
        /// SoldesNegatifs; for example, balances 50, -20 and 0 give 50 and -20.
        /// </summary>
        private void AddTiersSolde(Tiers tiers)
        {
            if (tiers.Solde > 0m)
            {
                SoldesPositifs += tiers.Solde;
                return;
            }
            SoldesNegatifs += tiers.Solde;
        }

        /// <summary>
        /// Transactions of any other type are ignored.
        /// </summary>
        private void AddTransact(Transact transact)
        {
            switch (transact.Type)
            {
                case EncaissementType:
                    TotalEnc += transact.Montant;
                    break;
                case DecaissementType:
                    TotalDec += transact.Montant;
                    break;
            }
        }

        private void AddBlChiffreAffaire(Piece piece)
        {
            BlChiffreAffaire += piece.Net;
        }

        private void AddReglement(Piece piece)
        {
            TotalRglts += piece.Versement;
            TotalRestes += piece.Net - piece.Versement;
        }

        private void AddBccChiffreAffaire(Piece piece)
        {
            BccChiffreAffaire += piece.Net;
        }

        /// <summary>
        /// Each piece adds one to exactly one of the two counts.
        /// </summary>
        private void CountSynchronisation(Piece piece)
        {
            NbrPiecesSynchronisees += piece.IsSent ? 1 : 0;
            NbrPiecesNonSynchronisees += !piece.IsSent ? 1 : 0;
        }

        /// <summary>
        /// Adds the number of detail lines whose PuHt minus ProduitPmp is at most
        /// Constants.Epsilon, so a piece with several such lines adds several.
        /// </summary>
        private void CountPvInfPmp(Piece piece)
        {
            PceWithPvInfPmpCount = PceWithPvInfPmpCount + piece.Details.Count(d => d.PuHt - d.ProduitPmp <= Constants.Epsilon);
        }

        /// <summary>
        /// The double Qte is converted to decimal before multiplying by Pmp; for example, Pmp 2.5
        /// and Qte 4 add 10. The conversion throws OverflowException for NaN or for values outside
        /// the decimal range.
        /// </summary>
        private void AddStockValue(Produit produit)
        {
            StockValue += produit.Pmp * (decimal)produit.Qte;
        }
    }
}
