/*
 * Runs the journal of load and unload documents, built on the generic list view model with licence
 * checks, approval rules, filtering and printing. Adding, filtering and printing each open another
 * page first: AddItem opens the type popup, DisplayFilers opens the filter page and PrintItem
 * opens the print options popup. The parameters sent back are recognised by key in CollectData,
 * which finishes the action. Filters is shared state: its where-clauses feed GetWhereArray, so
 * replacing it and calling Load reruns the query.
 */
using Prism.Navigation;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Generic;
using Prism.Commands;
using System.Collections;
using Diacritics.Extensions;
using Qualatra.Views;
using Qualatra.Infrastructure.ViewModels;
using Qualatra.Core.Entities;
using Qualatra.Core.Services.Data;
using Qualatra.Core.Security;
using Qualatra.Core.Services;
using Qualatra.Core.Interfaces;
using Qualatra.Core.Helpers;
using Qualatra.Core.Entities.Filters;
using static Qualatra.Core.Helpers.Constants;
using Qualatra.Core.Entities.Extra;
using Qualatra.Infrastructure.Interfaces;

namespace Qualatra.ViewModels
{
    public partial class ChargementJournalPageViewModel : ListViewModel<Piece>
    {
        private readonly IPieceDataService              pieceDataService;
        private readonly ILicenseManager                licenseManager;
        private readonly IStockService                  stockService;
        private readonly IPrintingService               printingService;
        private readonly IUserManagerService            userManagerService;
        private          DelegateCommand                importChargementsCommand;
        /// <summary>
        /// Current journal criteria; it is replaced as a whole when the filter page sends back a
        /// new object.
        /// </summary>
        private          ChargFilters                   filters;

        /// <summary>
        /// Data and stock services are injected while licence, printing and user services come from
        /// the aggregate; Filters starts as a new ChargFilters, so GetWhereArray has an object to
        /// read before any filter is chosen.
        /// </summary>
        public ChargementJournalPageViewModel(IDependencyAg dependencyAg, IPieceDataService pieceDataService, IStockService stockService) : base(dependencyAg)
        {
            this.pieceDataService = pieceDataService;
            this.stockService = stockService;
            licenseManager = dependencyAg.LicenseManager;
            printingService = dependencyAg.PrintingService;
            userManagerService = dependencyAg.UserManager;
            Title = JrlChargementTitle;
            Filters = new ChargFilters();
        }

        /// <summary>
        /// Adding and editing share one page; a new document is told apart by the type parameter
        /// passed from CollectData.
        /// </summary>
        protected override string AddPageName
        {
            get { return Pages.ChargementEditPage; }
        }
        protected override string EditPageName
        {
            get { return Pages.ChargementEditPage; }
        }
        protected override string ShowPageName
        {
            get { return Pages.ChargementShowPage; }
        }
        protected override SrcSynch DataToSynch
        {
            get { return SrcSynch.Charg; }
        }

        /// <summary>
        /// Type is included with each Piece because SynchronizeSelection reads entity.Type.IsEntree
        /// on listed items.
        /// </summary>
        protected override Expression<Func<Piece, object>>[] GetIncludes()
        {
            return new Expression<Func<Piece, object>>[]
            {
                f => f.Type
            };
        }

        protected override IList<Expression<Func<Piece, bool>>> GetWhereArray()
        {
            return Filters.GetWhereFiltersArray();
        }

        /// <summary>
        /// After the base handling, return keys are checked in a fixed order (load type, filters,
        /// print options); the first match is handled and the method returns, so later keys in the
        /// same set are ignored.
        /// </summary>
        protected override void CollectData(INavigationParameters parameters)
        {
            base.CollectData(parameters);

            if (parameters.Any())
            {
                if (parameters.ContainsKey(Constants.TypeChargement))
                {
                    // The load type arrives boxed, so a value that is not an int throws here. The
                    // edit page then builds a document of that type.
                    int type = (int)parameters[Constants.TypeChargement];
                    NavigationService.NavigateAsync(AddPageName, new NavigationParameters { { Constants.TypeChrgParam, type } }, false, UseAnimation);
                    return;
                }

                // The filter key is the journal's filter context name, the key the filter page
                // sends back.
                var searchParam = $"{FilterContext.Chargs}";
                if (parameters.ContainsKey(searchParam))
                {
                    // A value under this key that is not a ChargFilters throws on the cast.
                    Filters = (ChargFilters)parameters[searchParam];
                    OnSearchFilter();
                    return;
                }

                if (parameters.ContainsKey(Constants.PrintParams))
                {
                    // The document to print is taken from printParams.EntityId, the id sent to the
                    // popup by PrintItem(object).
                    PrintParams printParams = (PrintParams)parameters[Constants.PrintParams];
                    PrintItem(printParams.EntityId, printParams);
                    return;
                }
            }
        }

        private void OnSearchFilter()
        {
            Load();
        }

        /// <summary>
        /// The licence check runs before the popup opens; when it fails, the user sees the
        /// formatted messages and no page opens.
        /// </summary>
        protected override async void AddItem()
        {
            OperationResults licenseAccess = await licenseManager.CanAccess(Context.Chargement);

            if (!licenseAccess.Success)
            {
                NotifUserService.DisplayToast(LicenseTitle, licenseAccess.GetAllMessagesFormatted());
                return;
            }

            // The type popup returns TypeChargement, handled in CollectData.
            await NavigationService.NavigateAsync(Pages.PopTypeChargement, null, false, UseAnimation);
        }

        /// <summary>
        /// The confirmation path is taken only for a Piece that is a load/unload document,
        /// synchronized and approved, when the user lacks the permission to remove approved ones.
        /// Declining cancels. Accepting first withdraws approval through Approve(id, false), and a
        /// failed withdrawal stops the delete. Anything else, including a non-Piece argument, goes
        /// straight to the base delete.
        /// </summary>
        protected override async void DeleteItem(object obj)
        {
            if (obj is Piece entity && entity.IsChrgDechrg && entity.IsSynchronized && entity.IsApproved && !userManagerService.CanAccess(PermRemoveApprovedChargDech, false))
            {
                bool result = await NotifUserService.DisplayConfirmDialogAsync(EnttApprov, ApprouvReadOnly);

                if (!result)
                {
                    return;
                }
                else
                {
                    OperationResults approvedResult = pieceDataService.Approve(entity.Id, false);

                    if (!approvedResult.Success)
                    {
                        NotifUserService.DisplayToast(EnttApprov, approvedResult.GetAllMessagesFormatted());
                        return;
                    }

                    base.DeleteItem(entity);
                }
            }
            else
            {
                base.DeleteItem(obj);
            }
        }


        /// <summary>
        /// When obj is not a Piece, the selected entity is used, and nothing happens if both are
        /// null. Unlike delete, synchronization is not part of this check.
        /// </summary>
        protected override async void EditItem(object obj)
        {
            Piece entity = obj is Piece piece ? piece : SelectedEntity;
            if (entity == null)
                return;

            if (entity.IsChrgDechrg && entity.IsApproved && !userManagerService.CanAccess(PermCanEditAprovedEntities, false))
            {
                bool result = await NotifUserService.DisplayConfirmDialogAsync(Constants.EnttApprov, Constants.ApprouvReadOnly);

                // Confirming opens the document through __commonShow instead of the editor;
                // declining does nothing.
                if(result)
                    __commonShow(entity);
            } else
            {
                base.EditItem(obj);
            }
        }



        /// <summary>
        /// A document already sent is refused with a warning whose label depends on Type.IsEntree;
        /// otherwise the resolved entity, not the raw argument, is handed to the base.
        /// </summary>
        protected override void SynchronizeSelection(object obj)
        {
            Piece entity = obj is Piece piece ? piece : SelectedEntity;
            if (entity == null)
                return;
            if (entity.IsSynchronized == true)
            {
                string entityType = entity.Type.IsEntree ? ChargementLabel : DechargementLabel;
                NotifUserService.DisplayToast(TitleSynchronization, entityType + IsSentMsg, NotifType.Warning);
                return;
            }
            base.SynchronizeSelection(entity);
            return;
        }

        public DelegateCommand ImportChargementsCommand
        {
            get => importChargementsCommand ?? (importChargementsCommand = new DelegateCommand(OnImportfromWebSite));
        }

        /// <summary>
        /// Load runs only after the receive call completes, so the journal is reread after the
        /// received loads are handled.
        /// </summary>
        private async void OnImportfromWebSite()
        {
            await SynchService.ReceiveChargements();
            base.Load();
        }

        /// <summary>
        /// Provides a filters object and binding to support journal filtering
        /// </summary>
        public ChargFilters Filters
        {
            get => filters;
            set => SetProperty(ref filters, value, nameof(Filters));
        }

        public override async void DisplayFilers()
        {
            var navParams = new NavigationParameters();
            // The context name is the key CollectData uses to recognise the returned filters.
            navParams.Add($"{FilterContext.Chargs}", Filters);
            await NavigationService.NavigateAsync(Pages.FiltersPage, navParams);
        }

        protected override async void PrintItem(object obj)
        {
            // The print options page returns PrintParams; CollectData then prints the document.
            var entity = obj as Piece ?? SelectedEntity;
            if (entity == null)
                return;
            await NavigationService.NavigateAsync(Pages.PopPrintParamsPage, new NavigationParameters { { PrintContextParam, EnumPrintContext.Chrg }, { IdParam, entity.Id } });
        }

        /// <summary>
        /// A successful print is silent; only a failure shows a toast with the combined messages.
        /// </summary>
        private void PrintItem(int Chargement_Id, PrintParams printParams)
        {
            OperationResults int2 = printingService.PrintPiece(Chargement_Id, printParams);
            if (int2.Success == true)
                return;
            NotifUserService.DisplayToast(Constants.TitlePrint, int2.GetAllMessagesFormatted());
        }

    }
}
