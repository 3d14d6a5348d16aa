/*
 * Lists pieces page by page through the shared list base, filtered by the current PiecesFilters,
 * and routes the user to edit, clone, print, share and delete actions. Popup and filter pages
 * return their choices on back navigation, where CollectData handles at most one known key per
 * return: a chosen piece type leads through a permission check and a licence check to the add
 * page, a selected id opens the editor, new filters reload the list, and print parameters start
 * printing. Clone and transform-to-delivery actions share currentPiece, taking an explicit piece
 * first and falling back to SelectedEntity.
 */
using Prism.Commands;
using Prism.Common;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Qualatra.Core.Entities;
using Qualatra.Core.Entities.Extra;
using Qualatra.Core.Entities.Filters;
using Qualatra.Core.Helpers;
using Qualatra.Core.Interfaces;
using Qualatra.Core.Security;
using Qualatra.Core.Services;
using Qualatra.Core.Services.Data;
using Qualatra.Infrastructure.Interfaces;
using Qualatra.Infrastructure.ViewModels;

namespace Qualatra.ViewModels
{
    public class PieceJournalPageViewModel : ListViewModel<Piece>
    {
        private readonly IPieceDataService pieceDataService;
        private readonly IPrintingService printingService;
        private readonly ILicenseManager licenseManager;
        private readonly IUserManagerService userManager;
        private readonly IShareService shareService;

        /// <summary>
        /// Type chosen in the type popup, 0 until one comes back; it is never reset, so a later
        /// AddItem still sends the last chosen type.
        /// </summary>
        private int pieceTypeId = 0;
        /// <summary>
        /// Both settings are read once in the constructor, so later changes to AppSettings do not
        /// reach an existing instance.
        /// </summary>
        private readonly bool alwaysAskForPieceType;
        private readonly bool alwaysShowDispoInfos;
        /// <summary>
        /// Replaced as a whole object when the filter page returns its result.
        /// </summary>
        private PiecesFilters filters;
        private DelegateCommand askForPieceTypeCommand;
        private DelegateCommand<object> clonePieceCommand;
        /// <summary>
        /// Overwritten by each clone or transform call; OpenCloneEditor reads it, so it must be set
        /// before that call.
        /// </summary>
        private Piece currentPiece;
        private DelegateCommand<object> transformToBlCommand;
        private int ItemSelected;
        protected override string AddPageName => Pages.PieceEditPage;

        protected override string EditPageName => Pages.PieceEditPage;

        protected override string ShowPageName => Pages.PieceShowPage;

        public PiecesFilters Filters
        {
            get => filters;
            set => SetProperty(ref filters, value);
        }

        protected override Constants.SrcSynch DataToSynch => Constants.SrcSynch.Piece;

        public PieceJournalPageViewModel(
                                         IDependencyAg dependencyAg,
                                         IPieceDataService pieceDataService) : base(dependencyAg)
        {
            this.pieceDataService = pieceDataService;
            printingService = dependencyAg.PrintingService;
            licenseManager = dependencyAg.LicenseManager;
            userManager = dependencyAg.UserManager;
            shareService = dependencyAg.ShareService;
            Title = Constants.TitleJournal;
            alwaysAskForPieceType = AppSettings.AlwaysAskForPieceType;
            alwaysShowDispoInfos = AppSettings.AlwaysShowDispoInfos;
            // Starting with an empty filter object keeps GetWhereArray from dereferencing null on
            // the first load.
            Filters = new PiecesFilters();
        }

        /// <summary>
        /// Loading Tiers with each piece lets OpenCloneEditor read the tiers id from a listed
        /// piece.
        /// </summary>
        protected override Expression<Func<Piece, object>>[] GetIncludes()
            => new Expression<Func<Piece, object>>[] { piece => piece.Tiers, piece => piece.Type };

        /// <summary>
        /// Counts with the same where array as GetItems, so the total matches the pages shown; the
        /// count goes through pieceDataService while rows come from the base DataService.
        /// </summary>
        protected override int GetItemCount() => pieceDataService.Count(GetWhereArray());

        /// <summary>
        /// start is the row offset and each call returns at most Constants.PageSize rows, e.g.
        /// start 40 with a page size of 20 yields rows 40 to 59.
        /// </summary>
        protected override IEnumerable<Piece> GetItems(int start = 0)
            => DataService.Get(GetWhereArray(), OrderBy(), GetSortOrder(), start, Constants.PageSize, GetIncludes());

        protected override IList<Expression<Func<Piece, bool>>> GetWhereArray()
        {
            return Filters.GetWhereFiltersArray();
        }

        public DelegateCommand AskForPieceTypeCommand
            => askForPieceTypeCommand ?? (askForPieceTypeCommand = new DelegateCommand(async () =>
            {
                // The chosen type comes back as PieceTypeId, handled in CollectData.
                await NavigationService.NavigateAsync(Pages.PopTypePieceOptions, null, false, UseAnimation);
            }));

        private void ReloadList()
        {
            this.Load();
        }

        public DelegateCommand<object> ClonePieceCommand
            => clonePieceCommand ?? (clonePieceCommand = new DelegateCommand<object>(AddClone, CanClone));

        /// <summary>
        /// Enabled when the command gets an argument or a row is selected; RaiseCanExecuteChanges
        /// re-evaluates it.
        /// </summary>
        private bool CanClone(object arg) => arg != null || SelectedEntity != null;

        private async void AddClone(object obj)
        {
            // The licence check runs before any piece is chosen, so a refused licence shows a
            // toast and opens nothing.
            var r = await licenseManager.CanAccess(Constants.Context.Piece);
            if (!r.Success)
            {
                NotifUserService.DisplayToast(Constants.LicenseTitle, r.GetAllMessagesFormatted());
                return;
            }

            // A piece passed by the command wins over the current selection.
            if (obj is Piece piece)
            {
                currentPiece = piece;
            }
            else if (SelectedEntity != null)
            {
                currentPiece = SelectedEntity;
            }

            if (currentPiece != null)
            {
                OpenCloneEditor();
            }
        }

        private async void OpenCloneEditor()
        {
            // The source id marks the new piece as a clone; a piece without tiers sends tiers id
            // 0.
            var parameters = new NavigationParameters()
            {
                { Constants.CloneIdParam, currentPiece.Id },
                { Constants.TiersIdParam, currentPiece.Tiers?.Id ?? 0 }
            };
            await NavigationService.NavigateAsync(Pages.PieceEditPage, parameters);
        }

        private void OnPieceTypeSelected(int typeId)
        {
            pieceTypeId = typeId;
            AddPieceOfType();
        }

        protected override void CollectData(INavigationParameters parameters)
        {
            base.CollectData(parameters);

            // Forward navigation does nothing beyond the base handling.
            if (parameters.GetNavigationMode() == NavigationMode.Back)
            {
                if (parameters.Any())
                {
                    if (parameters.ContainsKey(Constants.PieceTypeId))
                    {
                        // The value must be a boxed int, otherwise the cast throws
                        // InvalidCastException.
                        var typeId = (int)parameters[Constants.PieceTypeId];
                        OnPieceTypeSelected(typeId);
                        return;
                    }

                    // The checks run in priority order and each handled key returns, so parameters
                    // carrying both a type id and filters only trigger the type handling.
                    if (parameters.ContainsKey(Constants.SelectedEntityIdParam))
                    {
                        SelectItem((int)parameters[Constants.SelectedEntityIdParam]);
                        return;
                    }

                    // Same key text DisplayFilers used when sending the filters out.
                    var paramsFilterName = $"{Constants.FilterContext.Pieces}";
                    if (parameters.ContainsKey(paramsFilterName))
                    {
                        Filters = (PiecesFilters)parameters[paramsFilterName];
                        ReloadList();
                        return;
                    }

                    if (parameters.ContainsKey(Constants.PrintParams))
                    {
                        var pp = (PrintParams)parameters[Constants.PrintParams];
                        PrintPiece(pp.EntityId, pp);
                    }

                    // Non-empty parameters with none of these keys end here without reloading.
                    return;
                }

                // Simple refresh
                this.Load();
            }
        }

        public async override void DisplayFilers()
        {
            // The chosen filters come back under the same key, handled in CollectData.
            await NavigationService.NavigateAsync(Pages.FiltersPage, new NavigationParameters()
                    {
                        { $"{Constants.FilterContext.Pieces}", Filters }
                    });
        }

        /// <summary>
        /// ItemSelected holds the id only while the editor navigation is awaited.
        /// </summary>
        private async void SelectItem(int id)
        {
            ItemSelected = id;
            await NavigationService.NavigateAsync(EditPageName, new NavigationParameters()
                    {
                        { Constants.IdParam, id }
                    });

            ItemSelected = 0;
        }

        protected override async void AddItem()
        {
            var res = await licenseManager.CanAccess(Constants.Context.Piece);
            if (!res.Success)
            {
                NotifUserService.DisplayToast(Constants.LicenseTitle, res.GetAllMessagesFormatted());
                return;
            }

            // Sends pieceTypeId as it stands, 0 when no type was picked in the popup.
            var parameters = new NavigationParameters()
            {
                { Constants.TypePieceParam, pieceTypeId }
            };

            await NavigationService.NavigateAsync(AddPageName, parameters);
        }

        private async void AddPieceOfType()
        {
            // On refusal the method navigates back instead of opening the add page; the toast, if
            // any, comes from CanAccessPieceType.
            if (!CanAccessPieceType())
            {
                // Access denied
                await NavigationService.GoBackAsync();
                return;
            }

            // A new piece goes through the licence check of AddItem, which opens the edit page.
            AddItem();
        }

        private bool CanAccessPieceType()
        {
            // An admin passes without the type being looked up at all.
            if (userManager.IsAdminConnected)
            {
                return true;
            }

            var piece = AuxHelpers.PieceTypes.FirstOrDefault(IsSelectedPieceType);
            // An id missing from AuxHelpers.PieceTypes, including the initial 0 when no type has
            // that id, is refused without a toast.
            if (piece == null)
            {
                return false;
            }

            var canAccessFiscal = userManager.CanAccess(Constants.PermCanCreateFiscPieces, false);
            var canAccessSpecial = userManager.CanAccess(Constants.PermCanCreateSpecialPieces, false);
            var canAccessStock = userManager.CanAccess(Constants.PermCanCreateStockPieces, false);

            // A type with several flags needs every matching permission; a fiscal stock type with
            // only the fiscal permission is refused.
            if ((piece.IsPieceFisc && !canAccessFiscal)
                || (piece.IsSpecial && !canAccessSpecial)
                || (piece.IsStock && !canAccessStock))
            {
                NotifUserService.DisplayToast(Constants.AccessDeniedTitle, Constants.AccessDenied);
                return false;
            }

            return true;
        }

        protected override async void DeleteItem(object obj)
        {
            // A non-Piece argument clears the selection and the method stops there.
            SelectedEntity = obj as Piece;

            if (SelectedEntity == null)
            {
                return;
            }

            // Nothing is deleted unless the user confirms.
            var confirm = await AskForDelete();
            if (!confirm)
            {
                return;
            }

            // The piece is deleted with its stock and balance effects reversed; the list is
            // refreshed afterwards, so the removed row does not come back.
            var result = pieceDataService.DeletePiece(SelectedEntity.Id);
            // The reload runs whether the delete worked or not; the toast then shows the success
            // text or the collected error messages.
            Load();
            NotifUserService.DisplayToast(Constants.TitleDelete, result.Success ? Constants.PieceDeleted : result.GetAllMessagesFormatted());
        }

        protected override void RaiseCanExecuteChanges()
        {
            base.RaiseCanExecuteChanges();
            // Clone availability depends on SelectedEntity, so it is refreshed together with the
            // base commands.
            ClonePieceCommand.RaiseCanExecuteChanged();
        }

        public DelegateCommand<object> TransformToBlCommand
            => transformToBlCommand ?? (transformToBlCommand = new DelegateCommand<object>(TransformToBl));

        private async void TransformToBl(object obj)
        {
            // An explicit Piece argument wins; the selection is used only when the argument is not
            // a Piece.
            currentPiece = obj as Piece;

            if (currentPiece == null && (SelectedEntity != null))
            {
                currentPiece = SelectedEntity;
            }

            if (currentPiece != null)
            {
                var parameters = new NavigationParameters
                {
                    { Constants.CreateFromPieceIdParam, currentPiece.Id }
                };
                // Opened modally; a failed navigation shows the exception message, which is null
                // when the result carries no exception.
                var result = await NavigationService.NavigateAsync(Pages.PieceEditPage, parameters, useModalNavigation: true);

                if (!result.Success)
                {
                    NotifUserService.DisplayToast(Constants.ErrorDtTitle, result.Exception?.Message);
                }
            }
        }

        protected override async void PrintItem(object obj)
        {
            SelectedEntity = obj as Piece;

            if (SelectedEntity == null)
            {
                return;
            }

            // Only opens the print options popup; the chosen options come back as PrintParams in
            // CollectData, which then calls PrintPiece.
            await NavigationService.NavigateAsync(Pages.PopPrintParamsPage, new NavigationParameters
            {
                { Constants.PrintContextParam, Constants.EnumPrintContext.Doc },
                { Constants.IdParam, SelectedEntity.Id }
            });
        }

        private void PrintPiece(int entityId, PrintParams printParams)
        {
            // Success gives no feedback here; only a failed print shows a toast with its messages.
            var p = printingService.PrintPiece(entityId, printParams);

            if (!p.Success)
            {
                NotifUserService.DisplayToast(Constants.TitlePrint, p.GetAllMessagesFormatted());
            }
        }

        protected override void Share(object obj)
        {
            // Falls back to the selected row when the argument is not a Piece, and does nothing
            // when neither exists.
            var piece = obj as Piece ?? SelectedEntity;

            // No item selected
            if (piece == null)
            {
                return;
            }

            shareService.SharePiece(piece.Id);
        }

        /// <summary>
        /// Matches the lookup in CanAccessPieceType against the type id stored from the popup.
        /// </summary>
        private bool IsSelectedPieceType(PieceType type) => type.Id == pieceTypeId;
    }
}
