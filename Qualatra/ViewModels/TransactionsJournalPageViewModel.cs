/*
 * Runs the transactions journal: a filtered list with pages for adding, editing, showing,
 * filtering, printing and sharing transactions. Results of pages opened from here come back
 * through CollectData, which starts a new transaction of a chosen type, replaces the filters and
 * reloads, or prints. Initialize can begin a new transaction straight away, and the tiers id it
 * receives is stored and reused for every later new transaction. Deleting checks the tiers balance
 * first and recomputes the tiers situation afterwards.
 */
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using Qualatra.Core.Entities;
using Qualatra.Core.Entities.Extra;
using Qualatra.Core.Helpers;
using Qualatra.Core.Interfaces;
using Qualatra.Core.Services;
using Qualatra.Infrastructure.Interfaces;
using Qualatra.Infrastructure.ViewModels;
using Qualatra.Core.Entities.Filters;
using System.Collections.Generic;
using static Qualatra.Core.Helpers.Constants;

namespace Qualatra.ViewModels
{
    public class TransactionsJournalPageViewModel : ListViewModel<Transact>
    {
        private readonly ISituationService _situationService;
        private readonly IPrintingService _printingService;
        private readonly IUserManagerService _userManager;
        private readonly IShareService _shareService;

        /// <summary>
        /// Set only by Initialize when both the action and tiers parameters arrive; otherwise it
        /// stays null and new transactions start without a tiers.
        /// </summary>
        private int? _selectedTiersId;
        private TransactFilters _filters;
        /// <summary>
        /// Rebuilt on each DeleteItem call and handed to the situation service for its check.
        /// </summary>
        private ForSoldeTransactInfos _forSolde;
        private DelegateCommand _askForTypeTransactionCommand;
        private DelegateCommand _addEncFactCommand;
        private DelegateCommand _addDecFactCommand;

        protected override string AddPageName => Pages.TransactionEditPage;

        protected override string EditPageName => Pages.TransactionEditPage;

        protected override string ShowPageName => Pages.TransactionShowPage;

        protected override SrcSynch DataToSynch => SrcSynch.Transact;

        public TransactionsJournalPageViewModel(IDependencyAg dependencyAg, ISituationService situationService) : base(dependencyAg)
        {
            _situationService = situationService;
            _printingService = dependencyAg.PrintingService;
            _userManager = dependencyAg.UserManager;
            _shareService = dependencyAg.ShareService;
            Title = TitleTransact;
            Filters = new TransactFilters();
        }

        protected override Expression<Func<Transact, object>>[] GetIncludes()
        {
            return new Expression<Func<Transact, object>>[]
            {
                d => d.Tiers
            };
        }

        /// <summary>
        /// The list query uses the current Filters, so replacing Filters and calling Load changes
        /// which transactions appear.
        /// </summary>
        protected override IList<Expression<Func<Transact, bool>>> GetWhereArray() => Filters.GetWhereFilters();

        // AskForTypeFacture
        public DelegateCommand AskForTypeTransactionCommand => _askForTypeTransactionCommand ?? (_askForTypeTransactionCommand = new DelegateCommand(AskForSelectionType, CanUseCommand));

        /// <summary>
        /// Always true, so the type selection command is never disabled.
        /// </summary>
        private bool CanUseCommand() => true;

        private async void AskForSelectionType()
        {
            // The empty ActionParam marks a creation request. The tiers id may be null. A type
            // that comes back under TransactTypeId is handled in CollectData.
            var p = new NavigationParameters { { ActionParam, "" }, { TiersIdParam, _selectedTiersId } };
            await NavigationService.NavigateAsync(Pages.PopTypeTransactionPage, p);
        }

        /// <summary>
        /// Each add command is created on first access and reused afterwards. It always passes the
        /// stored tiers id.
        /// </summary>
        public DelegateCommand AddEncCommand => _addEncFactCommand ?? (_addEncFactCommand = new DelegateCommand(() => AddEncFac()));

        private void AddEncFac() => AddEditNewTransact(TransactType.Enc, _selectedTiersId);

        public DelegateCommand AddDecCommand => _addDecFactCommand ?? (_addDecFactCommand = new DelegateCommand(() => AddDecFac()));

        private void AddDecFac() => AddEditNewTransact(TransactType.Dec, _selectedTiersId);

        protected override void CollectData(INavigationParameters parameters)
        {
            base.CollectData(parameters);

            // At most one branch below runs, checked in this order: transaction type, filters,
            // print options.
            if (!parameters.Any()) return;

            if (parameters.ContainsKey(TransactTypeId))
            {
                var type = (TransactType)parameters[TransactTypeId];
                // A null or non-positive id becomes null, so the edit page opens without a tiers.
                // For example, with id 0, 0 > 0 is false and null is passed, while null > 0 is
                // also false.
                AddEditNewTransact(type, _selectedTiersId > 0 ? _selectedTiersId : null);
            }
            else if (parameters.ContainsKey($"{FilterContext.Trans}"))
            {
                // The filter page returns its filters under the context's name; they replace the
                // current set and the list reloads.
                Filters = (TransactFilters)parameters[$"{FilterContext.Trans}"];
                PopulateAfterFiltering();
            }
            else if (parameters.ContainsKey(Constants.PrintParams))
            {
                var pp = (PrintParams)parameters[Constants.PrintParams];
                // EntityId inside the returned print options picks the transaction to print.
                Print(pp.EntityId, pp);
            }
        }

        protected override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);
            // ActionParam asks for a new transaction at once. With a tiers id, the tiers type
            // decides the kind; without one, the user is asked.
            if (parameters.ContainsKey(ActionParam))
            {
                if (parameters.ContainsKey(TiersIdParam))
                {
                    _selectedTiersId = (int)parameters[TiersIdParam];
                    DefineTypeFact();
                }
                else
                {
                    AskForSelectionType();
                }
            }
        }

        private void DefineTypeFact()
        {
            if (!_selectedTiersId.HasValue) return;

            // If the tiers can't be found, nothing happens.
            var tiers = DataService.GetById<Tiers>(_selectedTiersId.Value);

            if (tiers == null) return;

            // A client gets a receipt-type (Enc) transaction and a supplier a Dec one. Any other
            // tiers type falls back to the selection popup.
            if (tiers.Type == (int)TiersTypeEnum.Clis)
                AddEncFac();
            else if (tiers.Type == (int)TiersTypeEnum.Frns)
                AddDecFac();
            else
                AskForSelectionType();
        }

        public TransactFilters Filters
        {
            get => _filters;
            set => SetProperty(ref _filters, value, nameof(Filters));
        }

        public override async void DisplayFilers()
        {
            // The key is the filter context name, the same key CollectData reads the edited
            // filters back from.
            var p = new NavigationParameters { { $"{FilterContext.Trans}", Filters } };
            await NavigationService.NavigateAsync(Pages.FiltersPage, p);
        }

        private void PopulateAfterFiltering() => Load();

        private async void AddEditNewTransact(TransactType type, int? tiersId = null)
        {
            var p = new NavigationParameters { { ActionParam, "" }, { TransactTypeId, (int)type } };
            
            // The tiers parameter is added only when there is a value, so the edit page can tell
            // that no tiers was given.
            if (tiersId.HasValue)
                p.Add(TiersIdParam, tiersId.Value);

            await NavigationService.NavigateAsync(EditPageName, p);
        }

        protected override async void DeleteItem(object obj)
        {
            // The transaction comes from the argument when it is a Transact, otherwise from
            // SelectedEntity. After that come confirmation, the permission check for sent items,
            // the balance check, deletion, the situation recompute and the reload.
            _forSolde = new ForSoldeTransactInfos();

            if (obj is Transact tr)
            {
                _forSolde.TransactId = tr.Id;
                // A transaction without a Tiers is recorded with tiers id 0.
                _forSolde.TiersId = tr.Tiers?.Id ?? 0;
                _forSolde.IsEnc = tr.Type == (int)TransactType.Enc;
                // The amount is signed by type: an Enc of 150 stays 150, while a Dec of 150
                // becomes -150.
                _forSolde.Montant = _forSolde.IsEnc ? tr.Montant : -1 * tr.Montant;
                _forSolde.IsSent = tr.IsSent;
            }
            else if (SelectedEntity != null)
            {
                _forSolde.TransactId = SelectedEntity.Id;
                _forSolde.TiersId = SelectedEntity.Tiers?.Id ?? 0;
                _forSolde.IsEnc = SelectedEntity.Type == (int)TransactType.Enc;
                _forSolde.Montant = _forSolde.IsEnc ? SelectedEntity.Montant : -1 * SelectedEntity.Montant;
                _forSolde.IsSent = SelectedEntity.IsSent;
            }

            // An id of zero or below stops here, before the user is asked to confirm.
            if (_forSolde.TransactId <= 0)
                return;

            var result = await AskForDelete();

            if (!result) return;

            // Deleting an already sent transaction needs the dedicated permission. Without it, a
            // toast is shown and nothing is deleted.
            if (_forSolde.IsSent && !_userManager.CanAccess(PermAllowRemoveSynchEnttzFromQualatra, true))
            {
                NotifUserService.DisplayToast(TitleDelete, CannotRemoveSychedEnttz, NotifType.NtProblem);
                return;
            }

            // check situation client
            var resCheck = _situationService.CheckTiersSoldeMax(_forSolde);

            // A failed balance check shows every message and leaves the transaction in place.
            if (!resCheck.Success)
            {
                await NotifUserService.DisplayDialogAsync(SoldeTiers, resCheck.GetAllMessagesFormatted());
                return;
            }

            var res = DataService.DeleteById<Transact>(_forSolde.TransactId);

            if (!res)
            {
                await NotifUserService.DisplayDialogAsync(TitleDelete, PbWhenDeletTransact);
                return;
            }

            // The tiers situation is recomputed only after a successful delete, and the list
            // reloads after that.
            await _situationService.SituationCalc(_forSolde.TiersId);

            Load();
        }

        // Print
        protected override async void PrintItem(object obj)
        {
            // Only an explicit Transact argument opens the print options; unlike delete and share,
            // there is no fallback to SelectedEntity.
            if (obj is Transact tr)
            {
                // The print options page returns PrintParams, handled in CollectData.
                await NavigationService.NavigateAsync(Pages.PopPrintParamsPage, new NavigationParameters { { PrintContextParam, EnumPrintContext.Transact }, { IdParam, tr.Id } });
            }
        }

        private void Print(int transacId, PrintParams dto)
        {
            var po = _printingService.PrintTransact(transacId, dto);

            // Success is silent; only a failure shows its messages in a toast.
            if (!po.Success)
                NotifUserService.DisplayToast(TitlePrint, po.GetAllMessagesFormatted(), NotifType.NtProblem );
        }

        // Sharing
        protected override void Share(object obj)
        {
            // The argument takes precedence over SelectedEntity. When neither is available,
            // nothing is shared.
            Transact itemForShare = null;

            if (obj is Transact transact)
                itemForShare = transact;
            else if (SelectedEntity != null)
                itemForShare = SelectedEntity;

            if (itemForShare == null)
                return;

            _shareService.ShareTransaction(itemForShare.Id);
        }
    }
}
