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
using static Qualatra.Core.Helpers.Extensions;
using Qualatra.Core.Entities.Extra;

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
        private          ChargFilters                   filters;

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
            get { return SrcSynch.Chargements; }
        }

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

        protected override void CollectData(INavigationParameters parameters)
        {
            base.CollectData(parameters);

            // Only the first matching key is handled: a load type wins over returned filters,
            // which win over print parameters.
            if (parameters.Any())
            {
                if (parameters.ContainsKey(Constants.TypeChargement))
                {
                    // The load type arrives boxed, so a value that is not an int throws here.
                    int type = (int)parameters[Constants.TypeChargement];
                    Load(type);
                    return;
                }

                // The filter key is built from the journal's filter context, so it must match the
                // key the filter page sends back.
                var searchParam = string.Format(Constants.FilterSearchNamesKeys, FilterContext.Chargements);
                if (parameters.ContainsKey(searchParam))
                {
                    // The returned filters replace the current ones before reloading, so the
                    // reload uses the new where-clauses.
                    Filters = (ChargFilters)parameters[searchParam];
                    OnSearchFilter();
                    return;
                }

                if (parameters.ContainsKey(Constants.PrintParams))
                {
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

        protected override async void AddItem()
        {
            OperationResults licenseAccess = await licenseManager.CanAccess(Context.Chargement);

            if (!licenseAccess.Success)
            {
                NotifUserService.DisplayToast(LicenseTitle, licenseAccess.GetAllMessagesFormatted());
                return;
            }

            NavigateToAddPage();
        }

        protected override async void DeleteItem(object obj)
        {
            // Only a synchronized, approved loading or unloading document needs the extra
            // permission; anything else falls through to the base delete without prompting.
            if (obj is Piece entity && entity.IsChrgDechrg && entity.IsSynchronized && entity.IsApproved && !userManagerService.CanAccess(QualatraMethode.DELETE_CHRG_DCHRG_APPRVD, forceHide: true))
            {
                bool result = await NotifUserService.DisplayConfirmDialogAsync(EnttApprov, ApprouvReadOnly);

                if (!result)
                {
                    return;
                }
                else
                {
                    // The user confirmed, so the state is written back as Approved before the
                    // delete; if that update fails the delete is abandoned and the failure message
                    // is shown.
                    OperationResults approvedResult = await pieceDataService.UpdateState(entity, State.Approved);

                    if (!approvedResult.Success)
                    {
                        NotifUserService.DisplayToast(EnttApprovFail, approvedResult.GetFailMessage());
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


        protected override async void EditItem(object obj)
        {
            // A command parameter takes precedence over the current selection; with neither, there
            // is nothing to edit.
            Piece entity = obj is Piece piece ? piece : SelectedEntity;
            if (entity == null)
                return;

            // An approved document is read-only unless the user holds the approved-edit
            // permission; on confirmation it opens in show mode, otherwise nothing opens.
            if (entity.IsChrgDechrg && entity.IsApproved && !userManagerService.CanAccess(QualatraMethode.EDIT_CHRG_DCHRG_APPRVD, forceHide: true))
            {
                bool result = await NotifUserService.DisplayConfirmDialogAsync(Constants.EnttApprov, Constants.ApprouvReadOnly);

                if(result)
                    __commonShow(entity);
            } else
            {
                base.EditItem(obj);
            }
        }



        protected override void SynchronizeSelection(object obj)
        {
            Piece entity = obj is Piece piece ? piece : SelectedEntity;
            if (entity == null)
                return;
            // Sending an already synchronized document again is refused with a warning naming it
            // as a loading or an unloading.
            if (entity.IsSynchronized == true)
            {
                // Type must be loaded, which GetIncludes ensures for list items.
                string entityType = entity.Type.IsEntree ? ChargementLabel : DechargementLabel;
                NotifUserService.DisplayToast(TitleSynchronization, entityType + AlreadySynchronizedSuffix, NotifType.Warning);
                return;
            }
            base.SynchronizeSelection(entity);
            return;
        }

        public DelegateCommand ImportChargementsCommand
        {
            get => importChargementsCommand ?? (importChargementsCommand = new DelegateCommand(OnImportfromWebSite));
        }

        private async void OnImportfromWebSite()
        {
            // The list is reloaded only after the server import completes, so imported documents
            // appear at once.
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
            var nagParams = new NavigationParameters();
            nagParams.Add(FilterSearch, Filters);
            // The filter page name is formatted with the numeric context, the same value
            // CollectData uses to recognise the returned filters.
            await NavigationService.NavigateAsync(string.Format(FilterSearchNamesKeys, (int)FilterContext.Chargements), nagParams);
        }

        protected override async void PrintItem(object obj)
        {
            // Without print permission on an approved document, printing goes through the label
            // page limited to the no-commercial client access; otherwise the selected entity is
            // printed directly.
            if (obj is Piece entity && SelectedEntity != null && SelectedEntity.IsChrgDechrg && SelectedEntity.IsApproved && !userManagerService.CanAccess(QualatraMethode.PRINT_CHRG_DCHRG, forceHide: true))
            {
                await NavigationService.NavigateAsync(string.Format(Pages.EtiquettePrincipalPage, PrintAccess.ClientNoComm), new PrintParams
                {
                    EntityId = entity.Id
                });
            } else
            {
                PrintItem(SelectedEntity);
            }
        }

        private void PrintItem(int Chargement_Id, PrintParams printParams)
        {
            // A successful print shows nothing; only a failure raises a toast with all messages.
            OperationResults int2 = printingService.PrintPiece(Chargement_Id, printParams);
            if (int2.Success == true)
                return;
            NotifUserService.DisplayToast(Constants.TitlePrint, int2.GetAllMessagesFormatted());
        }

    }
}
