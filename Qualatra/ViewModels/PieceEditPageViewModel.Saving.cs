/*
 * Manages the last steps of editing a piece: it opens popups with product PVS details or a
 * snapshot of the totals, and it saves the piece. Saving runs in a fixed order: check for changes,
 * check the tiers balance limit, ask for confirmation, optionally prepare stock changes, save the
 * piece, then apply the stock changes. After that it resets change tracking, updates the tiers
 * revisit data, navigates back, shows a toast and publishes a saved event. Stock changes are held
 * in the shared `_stockChanges` field between preparation and update.
 */
using ChangeTracking;
using FluentValidation;
using FluentValidation.Results;
using Prism.Commands;
using Prism.Common;
using Prism.Events;
using Prism.Navigation;
using Prism.Navigation.Xaml;
using System;
using System.Linq;
using Qualatra.Core.Entities;
using Qualatra.Core.Entities.Extra;
using Qualatra.Core.Events;
using Qualatra.Core.Helpers;
using Qualatra.Infrastructure.ViewModels;

namespace Qualatra.ViewModels
{
    public partial class PieceEditPageViewModel : NavigationViewModel, IDestructible
    {
        private static readonly string PvsAccessRight = Constants.PermAllowModifyPrice;
        /// <summary>
        /// Resolves to "Piece" and is the payload of `EntitySavedEvent`, so listeners can tell
        /// which kind of entity was saved.
        /// </summary>
        private const string SavedEntityName = nameof(Piece);

        private async void ShowProductPvs(PieceDetail detail)
        {
            // The popup opens only if the piece type uses PVS and the user holds the
            // `PvsAccessRight` permission; otherwise the call does nothing.
            if (detail == null || !CurrentEntity.Type.UsePvs || !_userManagerService.CanAccess(PvsAccessRight, false))
                return;

            // The selected detail is kept in a field, and only its `ProduitId` travels as a
            // navigation parameter.
            _selectedDetail = detail;
            var parameters = new NavigationParameters
            {
                { Constants.ProduitIdParam, _selectedDetail.ProduitId }
            };
            await NavigationService.NavigateAsync(Pages.PopPVsPage, parameters, false, UseAnimation);
        }

        private async void ShowExtraInfos()
        {
            // Balance and tiers type come from `Tiers`, so without one the user gets a warning
            // instead of the popup.
            if (CurrentEntity?.Tiers == null)
            {
                _notifUserService.DisplayToast(Constants.PieceVersement, Constants.ChooseTiers, Constants.NotifType.Warning, Constants.ToastPos.Bottom, null);
                return;
            }

            var extraInfos = new PieceExtraInfos
            {
                TotalHtInit = CurrentEntity.TotalHtInit,
                TotalTtc = CurrentEntity.TotalTtc,
                TotalTva = CurrentEntity.TotalTvaInit,
                RistPourcent = CurrentEntity.RistPourcent,
                Timbre = CurrentEntity.Timbre,
                Versement = CurrentEntity.Versement,
                Net = CurrentEntity.Net,
                Solde = CurrentEntity.Tiers.Solde,
                TypeTiers = CurrentEntity.Tiers.Type
            };
            var parameters = new NavigationParameters
            {
                { Constants.PceExtraInfosParam, extraInfos }
            };
            await NavigationService.NavigateAsync(Pages.PopPieceExtraInfosPage, parameters, false, UseAnimation);
        }

        private async void SavePieceAsync()
        {
            if (!CurrentEntity.CastToIChangeTrackable().IsChanged)
            {
                // If nothing changed, an existing piece (`Id` > 0) just returns to the previous
                // page. A new, untouched piece stays open.
                if (CurrentEntity.Id > 0)
                    await NavigationService.GoBackAsync();
                return;
            }

            var soldeResult = CheckSoldeMax();
            if (!soldeResult.Success)
            {
                await _notifUserService.DisplayDialogAsync(Constants.SoldeTiers, soldeResult.GetAllMessagesFormatted(), null);
                return;
            }

            if (!await _notifUserService.DisplayConfirmDialogAsync(Constants.SaveData, Constants.miSave))
                return;

            // Stock is prepared before the save but written only after the save succeeds, so a
            // failed save changes no stock.
            var updateStock = InvalidStockAvailability();
            if (updateStock)
                PrepareStockChanges();

            var saveResult = SavePiece();
            if (!saveResult.Success)
            {
                await _notifUserService.DisplayDialogAsync(Constants.SaveData, saveResult.GetAllMessagesFormatted(), null);
                return;
            }

            if (updateStock && _stockChanges.Any())
            {
                var stockResult = _stockService.UpdateStock(_stockChanges);
                // Stock messages are added to the save result and end up in the final success
                // toast.
                if (stockResult.HasMsg())
                    saveResult.AddMessage(stockResult.GetAllMessagesFormatted());
            }

            // Accepting changes after the save means a second save with no edits just navigates
            // back.
            CurrentEntity.CastToIChangeTrackable().AcceptChanges();

            if (CurrentEntity.Tiers != null)
                _tiersDataService.UpdateRevisitInfos(CurrentEntity.Tiers.Id, CurrentEntity.ReVisit, CurrentEntity.Motif);

            await NavigationService.GoBackAsync();

            _notifUserService.DisplayToast(Constants.Validation, saveResult.GetAllMessagesFormatted(), Constants.NotifType.NtSuccess, Constants.ToastPos.Bottom, null);
            _eventAggregator.GetEvent<EntitySavedEvent>().Publish(SavedEntityName);
        }

        public enum FindeFrom
        {
            /// <summary>
            /// Explicit values keep each member's number fixed even if the members are reordered.
            /// </summary>
            FoTiers = 0,
            FoProduits = 1
        }
    }
}
