/*
 * Backs a page that edits a piece's discount, stamp amount and payment before sending them back to
 * the previous page. Initialize reads a PieceExtraInfos from the navigation parameters, copies its
 * figures into bindable properties and runs a first calculation. The discount can be entered as a
 * percentage, a pre-tax amount or a tax-inclusive amount. Each of those setters calls CalculRist
 * with its source, which derives the other two and recomputes totals, stamp and net from the
 * original figures. OkCommand returns the percentage, stamp and payment through GoBackAsync.
 */
using Prism.Commands;
using Prism.Navigation;
using Qualatra.Core.Entities.Extra;
using Qualatra.Core.Helpers;
using Qualatra.Infrastructure.Interfaces;
using Qualatra.Infrastructure.ViewModels;
using System;

namespace Qualatra.ViewModels
{
    public class PopPieceExtraInfosPageViewModel : NavigationViewModel
    {
        /// <summary>
        /// Tells CalculRist which discount field was changed, and so which value the other two are
        /// derived from.
        /// </summary>
        public enum SrcRist { SrPourcent, SrHt, SrTtc };
        public PopPieceExtraInfosPageViewModel(IDependencyAg dependencyAg)
            : base(dependencyAg.NavigationService, dependencyAg.AppSettings)
        {
        }

        #region Properties
        /// <summary>
        /// Holds the piece's original figures. Every calculation starts from TotalHtInit and
        /// TotalTva here rather than from the edited totals, so repeated edits don't compound.
        /// </summary>
        private PieceExtraInfos pieceExtraInfos;

        public PieceExtraInfos PieceExtraInfos
        {
            get => pieceExtraInfos;
            set => SetProperty(ref pieceExtraInfos, value);
        }

        /// <summary>
        /// Without the parameter, PieceExtraInfos stays null and CalculRist returns at once, so
        /// every field keeps its default.
        /// </summary>
        protected override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);
            if (parameters.ContainsKey(Constants.PceExtraInfosParam))
            {
                PieceExtraInfos = parameters.GetValue<PieceExtraInfos>(Constants.PceExtraInfosParam);
                FillPceInfos();
            }
        }

        private DelegateCommand okCommand;

        /// <summary>
        /// isLoadInit is cleared while the values are copied, so the RistPourcent setter doesn't
        /// calculate against half-loaded fields. When the percentage lies between 0 and 100, the
        /// final call derives the discount amounts, totals, stamp and net, replacing the TotalHt,
        /// TotalTva, Timbre and Net copied here.
        /// </summary>
        private void FillPceInfos()
        {
            isLoadInit = false;
            RistPourcent = PieceExtraInfos.RistPourcent;
            TotalHt = PieceExtraInfos.TotalHtInit;
            TotalTva = PieceExtraInfos.TotalTva;
            Versement = PieceExtraInfos.Versement;
            Timbre = PieceExtraInfos.Timbre;
            Net = PieceExtraInfos.Net;
            isLoadInit = true;
            CalculRist(SrcRist.SrPourcent);
        }
        public DelegateCommand OkCommand
            => okCommand ??= new DelegateCommand(async () =>
            {
                // Only these three values go back, under the same key that carried the piece in.
                var pceResult = new PieceExtraInfosResult()
                {
                    RistPourcent = this.RistPourcent,
                    Timbre = this.Timbre,
                    Versement = this.Versement
                };
                await NavigationService.GoBackAsync(
                    new NavigationParameters
                    {
                        {Constants.PceExtraInfosParam, pceResult }
                    });
            });

        private DelegateCommand copyNetCommand;

        public DelegateCommand CopyNetCommand
            => copyNetCommand ??= new DelegateCommand(() =>
            {
                // The net already includes the discount and the stamp.
                Versement = Net;

            });
        private DelegateCommand copyTotalSoldeCommand;

        public DelegateCommand CopyTotalSoldeCommand
            => copyTotalSoldeCommand ??= new DelegateCommand(() =>
            {
                // Payment is the net adjusted by the piece's balance: TypeTiers 1 subtracts it, 2
                // and 3 add it, and any other value leaves Versement unchanged. Example: Net 1190
                // and Solde 200 give 990 for type 1 and 1390 for types 2 and 3.
                switch (PieceExtraInfos.TypeTiers)
                {
                    case 1:
                        Versement = Net - PieceExtraInfos.Solde;
                        break;
                    case 2:
                    case 3:
                        Versement = Net + PieceExtraInfos.Solde;
                        break;
                    default:
                        break;
                }
            });

        private decimal totalHt;

        public decimal TotalHt
        {
            get => totalHt;
            set => SetProperty(ref totalHt, value);
        }
        private decimal totalTva;

        public decimal TotalTva
        {
            get => totalTva;
            set => SetProperty(ref totalTva, value);
        }
        private decimal totalTtc;

        public decimal TotalTtc
        {
            get => totalTtc;
            set => SetProperty(ref totalTtc, value);
        }
        private decimal versement;


        public decimal Versement
        {
            get => versement;
            // Unlike the other setters, this one raises change notification on every assignment,
            // even when the value is the same.
            set
            {
                versement = value;
                RaisePropertyChanged();
            }
        }
        private decimal timbre;

        public decimal Timbre
        {
            get => timbre;
            set => SetProperty(ref timbre, value);
        }
        private decimal net;

        public decimal Net
        {
            get => net;
            set => SetProperty(ref net, value);
        }
        private double ristPourcent;

        /// <summary>
        /// Each discount setter stores its value, then recalculates with itself as the source. When
        /// CalculRist assigns these properties itself, the nested calls return on IsBusy, so only
        /// the outer calculation runs.
        /// </summary>
        public double RistPourcent
        {
            get => ristPourcent;
            set
            {
                SetProperty(ref ristPourcent, value);
                CalculRist(SrcRist.SrPourcent);
            }
        }
        private decimal ristHt;

        public decimal RistHt
        {
            get => ristHt;
            set
            {
                SetProperty(ref ristHt, value);
                CalculRist(SrcRist.SrHt);
            }
        }
        private decimal ristTtc;

        public decimal RistTtc
        {
            get => ristTtc;
            set
            {
                SetProperty(ref ristTtc, value);
                CalculRist(SrcRist.SrTtc);
            }
        }
        /// <summary>
        /// Starts false so that nothing is calculated before Initialize has loaded a piece.
        /// </summary>
        private bool isLoadInit = false;

        #endregion Properties

        #region Calcul

        /// <summary>
        /// Returns without change when no piece is loaded, while loading is in progress, or while
        /// another calculation is running. IsBusy stays set for the whole run so that nested setter
        /// calls return, and the finally block clears it even after an early return.
        /// </summary>
        private void CalculRist(SrcRist src)
        {
            if (PieceExtraInfos == null) return;
            if (!isLoadInit)
                return;
            if (IsBusy)
                return;
            try
            {
                IsBusy = true;
                switch (src)
                {
                    case SrcRist.SrPourcent:
                        // An out-of-range percentage returns before any total changes, so the
                        // previous figures stay shown.
                        if (RistPourcent < 0 || RistPourcent > 100)
                            return;
                        // Example: 10 on TotalHtInit 1000 and TotalTva 190 gives RistHt 100,
                        // TotalHt 900, TotalTva 171, RistTtc 119 and TotalTtc 1071.
                        var pourcent = (decimal)RistPourcent / 100.0m;
                        RistHt = pourcent * PieceExtraInfos.TotalHtInit;
                        TotalHt = PieceExtraInfos.TotalHtInit * (1 - pourcent);
                        TotalTva = PieceExtraInfos.TotalTva - (pourcent * PieceExtraInfos.TotalTva);
                        RistTtc = PieceExtraInfos.TotalTva * pourcent + RistHt;
                        TotalTtc = TotalHt + TotalTva;
                        // The stamp is recomputed only when the original piece had one. It is
                        // TauxTimbre percent of TotalTtc, capped at MaxValueTimbre and rounded to
                        // a whole unit. With TauxTimbre 1 and TotalTtc 1071, 10.71 rounds to 11,
                        // so Net is 1082. Math.Round rounds halves to even by default, so 10.5
                        // gives 10.
                        if (PieceExtraInfos.Timbre > 0)
                        {
                            decimal timbre = TotalTtc * (AppSettings.TauxTimbre / 100.0m);
                            if (timbre > AppSettings.MaxValueTimbre)
                            {
                                timbre = AppSettings.MaxValueTimbre;
                            }
                            Timbre = Math.Round(timbre, 0);
                        }
                        else
                            Timbre = (decimal)0.0;

                        Net = TotalTtc + Timbre;

                        break;
                    case SrcRist.SrHt:
                        // The percentage is derived from the pre-tax discount against TotalHtInit.
                        // A zero TotalHtInit gives no percentage, so nothing is recalculated.
                        // Example: RistHt 150 on TotalHtInit 1000 gives 15.
                        if (PieceExtraInfos.TotalHtInit == 0)
                            return;
                        // Assigning RistPourcent doesn't re-enter the percentage branch because
                        // IsBusy is set. It is stored before the range check, so an amount above
                        // TotalHtInit shows a percentage over 100 while the totals keep their
                        // previous values.
                        RistPourcent = (double)(RistHt / PieceExtraInfos.TotalHtInit) * 100;
                        if (RistPourcent < 0 || RistPourcent > 100)
                            return;
                        // RistHt keeps the value typed in; the totals, RistTtc, stamp and net
                        // follow from the percentage.
                        var pourcentHt = (decimal)RistPourcent / 100.0m;
                        TotalHt = PieceExtraInfos.TotalHtInit * (1 - pourcentHt);
                        TotalTva = PieceExtraInfos.TotalTva - (pourcentHt * PieceExtraInfos.TotalTva);
                        RistTtc = PieceExtraInfos.TotalTva * pourcentHt + RistHt;
                        TotalTtc = TotalHt + TotalTva;
                        if (PieceExtraInfos.Timbre > 0)
                        {
                            decimal timbre = TotalTtc * (AppSettings.TauxTimbre / 100.0m);
                            if (timbre > AppSettings.MaxValueTimbre)
                            {
                                timbre = AppSettings.MaxValueTimbre;
                            }
                            Timbre = Math.Round(timbre, 0);
                        }
                        else
                            Timbre = (decimal)0.0;

                        Net = TotalTtc + Timbre;
                        break;
                    case SrcRist.SrTtc:
                        if (PieceExtraInfos.TotalHtInit == 0)
                            return;
                        // The tax-inclusive discount is taken as a share of the original
                        // tax-inclusive total. Example: RistTtc 119 against 1000 plus 190 gives
                        // 0.1, so RistHt is 100 and RistPourcent is 10.
                        var pourcentTtc = RistTtc / (PieceExtraInfos.TotalTva + PieceExtraInfos.TotalHtInit);
                        RistHt = pourcentTtc * PieceExtraInfos.TotalHtInit;
                        RistPourcent = (double)(RistHt / PieceExtraInfos.TotalHtInit) * 100;
                        if (RistPourcent < 0 || RistPourcent > 100)
                            return;
                        // The totals use pourcentTtc directly, which is the same rate that the
                        // percentage branch derives from RistPourcent.
                        TotalHt = PieceExtraInfos.TotalHtInit * (1 - pourcentTtc);
                        TotalTva = PieceExtraInfos.TotalTva - (pourcentTtc * PieceExtraInfos.TotalTva);
                        TotalTtc = TotalHt + TotalTva;
                        // The stamp rule is the same as in the percentage branch, so the stamp
                        // depends only on the original piece's stamp and the new TotalTtc.
                        if (PieceExtraInfos.Timbre > 0)
                        {
                            decimal timbre = TotalTtc * (AppSettings.TauxTimbre / 100.0m);
                            if (timbre > AppSettings.MaxValueTimbre)
                            {
                                timbre = AppSettings.MaxValueTimbre;
                            }
                            Timbre = Math.Round(timbre, 0);
                        }
                        else
                            Timbre = 0.0m;

                        Net = TotalTtc + Timbre;
                        break;
                    default:
                        break;
                }
            }
            finally
            {
                IsBusy = false;
            }
        }
        #endregion Calcul
    }
}
