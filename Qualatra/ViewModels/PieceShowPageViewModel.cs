/*
 * Shows one piece, loaded by id, and runs the actions a user can take on it: edit, approve, print,
 * synchronise and mark as not sent. Initialize loads the piece and its related entities through
 * the data service. Actions that change stored state reload it through Refresh, which also updates
 * whether the synchronise and mark-as-not-sent commands are enabled. The commands are created on
 * first access and all read CurrentEntity, so they expect Initialize to have set it first.
 * Printing either starts at once or goes through a print-options page, whose choice comes back in
 * CollectData.
 */
using AutoMapper;
using Prism;
using Prism.Commands;
using Prism.Common;
using Prism.Events;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;
using Qualatra.Core.Entities;
using Qualatra.Core.Entities.Extra;
using Qualatra.Core.Events;
using Qualatra.Core.Extensions;
using Qualatra.Core.Helpers;
using Qualatra.Core.Interfaces;
using Qualatra.Core.Services;
using Qualatra.Core.Services.Data;
using Qualatra.Infrastructure.Helpers;
using Qualatra.Infrastructure.Interfaces;
using Qualatra.Infrastructure.ViewModels;

namespace Qualatra.ViewModels
{
    public class PieceShowPageViewModel : NavigationViewModel
    {

        //Services
        private readonly IPieceDataService dataService;
        private readonly INotifUserService notifUserService;
        private readonly ISyncherService syncherService;
        private readonly IPrintingService printingService;
        private readonly IEventAggregator eventAggregator;
        private readonly IUserManagerService userManager;
        private readonly IMapper mapper;

        /// <summary>
        /// Backing field for CurrentEntity; it stays null until Initialize loads a piece, which is
        /// why the can-execute delegates test it for null.
        /// </summary>
        private Piece currentEntity;
        /// <summary>
        /// Takes most services from the dependency aggregate, while the piece data service and the
        /// mapper are passed in separately.
        /// </summary>
        public PieceShowPageViewModel(IDependencyAg dependencyAg, IPieceDataService pieceDataService, IMapper mapper) :
            base(dependencyAg.NavigationService, dependencyAg.AppSettings)
        {
            this.dataService = pieceDataService;

            notifUserService = dependencyAg.NotifUserService;
            syncherService = dependencyAg.SyncherService;
            printingService = dependencyAg.PrintingService;
            eventAggregator = dependencyAg.EventAggregator;
            userManager = dependencyAg.UserManager;
            this.mapper = mapper;
        }

        #region Properties
        /// <summary>
        /// SetProperty raises change notification, so the bound view redraws when Refresh swaps in
        /// a newly loaded instance.
        /// </summary>
        public Piece CurrentEntity { get => currentEntity; set => SetProperty(ref currentEntity, value); }
        #endregion

        #region Methods

        /// <summary>
        /// Needs an id parameter; it loads the piece, sets the title, then calls CheckCanExecute,
        /// which creates the synchronise and mark-as-not-sent commands and sets their enabled
        /// state.
        /// </summary>
        protected override void Initialize(INavigationParameters parameters)
        {
            if (parameters.ContainsKey(Constants.IdParam))
            {
                CurrentEntity = dataService.GetPieceWithRelatedEntities((int)parameters[Constants.IdParam]);
                SetPageTitle();
            }
            else
            {
                // Without an id there is nothing to show, so navigating here fails with an
                // exception.
                throw new ArgumentNullException(Constants.DataCannotBeNull);
            }
            CheckCanExecute();
        }

        /// <summary>
        /// Reloads by the current id instead of changing the existing object, so flags changed by
        /// approve, synchronise or mark-as-not-sent are read back from storage.
        /// </summary>
        private void Refresh()
        {
            CurrentEntity = dataService.GetPieceWithRelatedEntities(CurrentEntity.Id);
            CheckCanExecute();
        }

        /// <summary>
        /// Handles parameters passed back when navigation returns here. A print-options result
        /// prints with the chosen options and the entity id it carries. A non-empty set without
        /// that key is ignored, and only an empty set reaches the base handling.
        /// </summary>
        protected override void CollectData(INavigationParameters parameters)
        {
            if (parameters != null)
            {
                if (parameters.Any())
                {
                    if (parameters.ContainsKey(Constants.PrintParams))
                    {
                        if (parameters[Constants.PrintParams] is PrintParams pr)
                        {
                            PrintPiece(pr.EntityId, pr);
                        }
                    }
                }
                else
                {
                    base.CollectData(parameters);
                }
            }
        }

        /// <summary>
        /// Ordinary pieces show their type abbreviation, or an empty title when it is null.
        /// Loadings and unloadings show the loading label for the entry voucher type and the
        /// unloading label for the exit voucher type; any other type keeps the current Title.
        /// </summary>
        void SetPageTitle()
        {
            var isChrgDchrg = CurrentEntity.IsChrgDechrg;
            if (!isChrgDchrg)
            {
                Title = CurrentEntity.Type.Abr ?? "";
            }
            else
            {
                Title = CurrentEntity.Type.Id == (int)Constants.EnumPieceType.BonEntree
                    ? Constants.ChargementAbrLabel : CurrentEntity.Type.Id == (int)Constants.EnumPieceType.BonSortie
                    ? Constants.DechargementAbrLabel : Title;
            }
        }

        #endregion

        #region Commands
        DelegateCommand editPieceCommand;
        public DelegateCommand EditPieceCommand =>
            editPieceCommand ?? (editPieceCommand = new DelegateCommand(async () =>
            {

                // Editing needs both the synchronised-type access check and CanEdit. Loadings open
                // their own edit page, other pieces the piece edit page, each inside a new
                // NavigationPage, with the id as the only parameter.
                if (CheckApprouveAccess() && CanEdit())
                {
                    var navigationParameters = new NavigationParameters()
                    {
                        { Constants.IdParam, CurrentEntity.Id }
                    };
                    await NavigationService.NavigateAsync(
                        "NavigationPage/"
                        + ((CurrentEntity.IsChrgDechrg) ? Pages.ChargementEditPage : Pages.PieceEditPage),
                        navigationParameters, useModalNavigation: false, UseAnimation);
                }
            }));

        /// <summary>
        /// The checks run in order and the first match decides: a sent piece is read-only; a
        /// loading or unloading with PieceOrigKey above zero cannot be edited; an approved piece
        /// needs the edit-approved permission. For example, an approved, unsent loading with
        /// PieceOrigKey 0 passes, because the approval branch is never reached for loadings.
        /// </summary>
        bool CanEdit()
        {
            if (CurrentEntity.IsSent)
            {
                notifUserService.DisplayDialogAsync(Constants.ReadOnlyTitle, Constants.ReadOnlyText);
                return false;
            }
            else if (CurrentEntity.IsChrgDechrg)
            {
                if (CurrentEntity.PieceOrigKey > 0)
                {
                    // The message names the opposite movement: an entry-type piece gets the
                    // unloading label and an exit-type piece gets the loading label.
                    var verb = CurrentEntity.Type.IsEntree ? Constants.DechargementPluLabel
                        : Constants.ChargementPluLabel;
                    var message = String.Format(Constants.UnEditableSynchedChrgDechg, verb);
                    notifUserService.DisplayDialogAsync(Constants.ChargementTitle, message);
                    return false;
                }
            }
            else if (CurrentEntity.IsApproved && !userManager.CanAccess(Constants.PermCanEditAprovedEntities))
            {
                return false;
            }
            return true;
        }
        DelegateCommand<object> approveCommand;
        public DelegateCommand<object> ApproveCommand =>
            approveCommand ?? (approveCommand = new DelegateCommand<object>(a =>
            {
                // Only a loading or unloading still has its stock to move on approval (in for a loading,
                // out for an unloading); other documents moved theirs when validated. Approval runs only
                // when the stock check passes. On failure nothing is shown and the piece stays as it was.
                var stockToMove = CurrentEntity.IsChrgDechrg;
                var methodRes = stockToMove ? ValidatePieceStock() : new OperationResultsWithData();

                if (methodRes.Success)
                {
                    var approved = dataService.Approve(CurrentEntity.Id, stockToMove);
                    notifUserService.DisplayToast(Constants.miApprove, approved.GetAllMessagesFormatted());

                    // After reloading, the piece type name is published so that subscribers to
                    // EntitySavedEvent learn that a Piece was saved.
                    Refresh();
                    CheckCanExecute();
                    eventAggregator.GetEvent<EntitySavedEvent>().Publish(nameof(Piece));
                }
            }));
        /// <summary>
        /// Only exit-type pieces are checked. Each detail line asking for more than the product's
        /// current stock adds a DispoInfos entry; for example, stock 3 against a line of 5 gives
        /// QtePiece 5 and QteDiff -2. Any shortfall sets Success to false and adds the
        /// insufficient-stock message. The list, empty or not, is returned as Data. Other types
        /// return the result untouched.
        /// </summary>
        OperationResultsWithData ValidatePieceStock()
        {
            var operationRes = new OperationResultsWithData();
            try
            {
                var list = new List<DispoInfos>();
                if (CurrentEntity.Type.IsSortie)
                {

                    CurrentEntity.Details.ForEach(d =>
                    {
                        var prod = dataService.GetById<Produit>(d.ProduitId);
                        if (prod.Qte < d.Qte)
                        {
                            var dispInf = new DispoInfos() { QtePiece = d.Qte, QteDiff = prod.Qte - d.Qte };
                            // Fills the product fields of the same DispoInfos instance that
                            // already holds the two quantities.
                            mapper.Map(prod, dispInf);
                            list.Add(dispInf);
                        }
                    });

                    if (list.Any())
                    {
                        operationRes.Success = false;
                        operationRes.AddMessage(Constants.InsufficientStock);
                    }
                    operationRes.Data = list;
                }
                return operationRes;
            }
            catch (Exception ex)
            {
                // Any exception becomes a failed result that carries its message instead of
                // propagating.
                operationRes.Success = false;
                operationRes.AddMessage(ex.Message);
                return operationRes;
            }

        }

        /// <summary>
        /// Returns false only when the type id equals 12, the piece is synchronised and the user
        /// lacks the permission to modify synchronised commands; every other combination is
        /// allowed.
        /// </summary>
        bool CheckApprouveAccess()
        {
            var operationType = CurrentEntity.Type.Id;
            var operationTypeSortie = 12;
            if (operationType != operationTypeSortie)
            {
                return true;
            }
            if (CurrentEntity.IsSynchronized)
            {
                if (userManager.CanAccess(Constants.PermAllowModifySynchCmds))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return true;
        }
        DelegateCommand printPieceCommand;
        public DelegateCommand PrintPieceCommand =>
            printPieceCommand ?? (printPieceCommand = new DelegateCommand(async () =>
            {
                // With the print-options setting on, the user picks a layout on another page;
                // otherwise printing starts at once.
                if (AppSettings.DisplayPrintParams)
                {
                    // The options page gets the piece id and a print context, the loading context
                    // or the document context, and its choice comes back through CollectData.
                    var navigationParameters = new NavigationParameters()
                    {
                        { Constants.PrintContextParam, CurrentEntity.IsChrgDechrg ? Constants.EnumPrintContext.Chrg : Constants.EnumPrintContext.Doc },
                        { Constants.IdParam, CurrentEntity.Id }
                    };
                    await NavigationService.NavigateAsync(Pages.PopPrintParamsPage, navigationParameters);
                }
                else
                {
                    PrintPiece(CurrentEntity.Id);
                }
            }));
        /// <summary>
        /// The first argument is the piece id despite its name. Without options a default
        /// PrintParams is used, and only failures are reported, as a problem toast at the bottom.
        /// </summary>
        void PrintPiece(int PrintParams, PrintParams pr = null)
        {
            var methodRes = printingService.PrintPiece(PrintParams, pr ?? new PrintParams());
            if (!methodRes.Success)
            {
                notifUserService.DisplayToast(Constants.TitlePrint, methodRes.GetAllMessagesFormatted(),
                    Constants.NotifType.NtProblem, Constants.ToastPos.Bottom);
            }
        }
        DelegateCommand synchronizeCommand;
        public DelegateCommand SynchronizeCommand =>
            synchronizeCommand ?? (synchronizeCommand = new DelegateCommand(async () =>
            {
                Synchronize();
            }, () =>
            {
                // Disabled once the piece is sent; it only updates when CheckCanExecute runs after
                // IsSent changes.
                return CurrentEntity != null && !CurrentEntity.IsSent;
            }));

        /// <summary>
        /// async void, so the command finishes before synchronisation ends and errors are not
        /// observed by the caller. Incoming and outgoing loadings are sent; other pieces are sent only
        /// when not yet sent.
        /// </summary>
        protected async void Synchronize()
        {
            // Both loading directions synchronise under the loading source and other pieces under
            // the piece source. After each call the piece is reloaded so its new sent state is
            // picked up.
            if (CurrentEntity.IsChrgDechrg)
            {
                if (CurrentEntity.Type.IsEntree)
                {

                    await syncherService.Synch(
                        Constants.SrcSynch.Charg,
                        new List<int> { CurrentEntity.Id });
                    Refresh();
                    CheckCanExecute();
                }
                else if (CurrentEntity.Type.IsSortie)
                {
                    await syncherService.Synch(
                        Constants.SrcSynch.Charg,
                        new List<int> { CurrentEntity.Id });
                    CheckCanExecute();
                    Refresh();
                }
            }
            else
            {
                if (!CurrentEntity.IsSent)
                {
                    await syncherService.Synch(
                                Constants.SrcSynch.Piece,
                                new List<int> { CurrentEntity.Id });
                    CheckCanExecute();
                    Refresh();
                }
            }

        }
        DelegateCommand markAsNotSetCommand;
        public DelegateCommand MarkAsNotSetCommand =>
            markAsNotSetCommand ?? (markAsNotSetCommand = new DelegateCommand(() =>
            {
                if (CurrentEntity == null)
                {
                    return;
                }

                // Without the permission the command does nothing and shows nothing.
                if (!userManager.CanAccess(Constants.PermIsMarkItemsAsNotSent)) return;

                // Clears the sent flag in storage. On success the reload, through CheckCanExecute,
                // disables this command and re-enables synchronise.
                if (dataService.UpdateSentStatus<Piece>(CurrentEntity.Id, false))
                {
                    Refresh();

                    notifUserService.DisplayToast(
                        Constants.PieceState,
                        Constants.ItemMarkedAsNotSent,
                        Constants.NotifType.NtSuccess, Constants.ToastPos.Bottom);
                }
            }, () =>
            {
                return CurrentEntity != null && CurrentEntity.IsSent;
            }));

        /// <summary>
        /// Reading the properties creates the commands if needed, so this also works before a view
        /// has bound them.
        /// </summary>
        void CheckCanExecute()
        {
            MarkAsNotSetCommand.RaiseCanExecuteChanged();
            SynchronizeCommand.RaiseCanExecuteChanged();
        }
        #endregion
    }
}
