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
using Qualatra.Core.Entities.Commerciale;
using Qualatra.Core.Entities.Comptabilite;
using Qualatra.Core.Entities.Enums;
using Qualatra.Core.Entities.Extra;
using Qualatra.Core.Entities.Produits;
using Qualatra.Core.Events;
using Qualatra.Core.Helpers;
using Qualatra.Infrastructure.ViewModels;
using Qualatra.ViewModels.Commons;

namespace Qualatra.ViewModels
{
    public partial class PieceEditPageViewModel : NavigationViewModel, IDestructible
    {
        private const string PvsAccessRight = "";
        private const string SavedEntityName = "";

        /// <summary>
        /// Opens the price options popup only when the document type uses them and the user has the
        /// access right; the detail is kept for the popup's result.
        /// </summary>
        private async void ShowProductPvs(PieceDetail detail)
        {
            if (detail == null || !CurrentEntity.Type.UsePvs || !_permissionService.CanAccess(PvsAccessRight, false))
                return;

            _selectedDetail = detail;
            var parameters = new NavigationParameters
            {
                { Constants.ProduitIdParam, _selectedDetail.ProduitId }
            };
            await NavigationService.NavigateAsync(Pages.PopPVsPage, parameters, false, UseAnimation);
        }

        private async void ShowExtraInfos()
        {
            // Totals are shown with the customer's balance, so a customer must be chosen first.
            if (CurrentEntity?.Tiers == null)
            {
                _dialogService.DisplayToast(Constants.PieceVersement, Constants.ChooseTiers, Constants.NotifType.Warning, Constants.ToastPos.Bottom, null);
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
            // Nothing changed: an existing piece (Id > 0) just closes the page, while an unsaved
            // new one stays open with no feedback.
            if (!CurrentEntity.CastToIChangeTrackable().IsChanged)
            {
                if (CurrentEntity.Id > 0)
                    await CloseAsync();
                return;
            }

            // The customer balance check runs before confirmation, so the user is never asked to
            // confirm a save that would be refused.
            var soldeResult = CheckTiersSolde();
            if (!soldeResult.Success)
            {
                await _dialogService.DisplayDialogAsync(Constants.SoldeTiers, soldeResult.GetAllMessagesFormatted(), null);
                return;
            }

            if (!await ConfirmSaveAsync())
                return;

            // Stock changes are prepared before saving but applied only after the piece saves, so
            // a failed save leaves stock untouched.
            var updateStock = ShouldUpdateStock();
            if (updateStock)
                PrepareStockChanges();

            var saveResult = SavePiece();
            if (!saveResult.Success)
            {
                await _dialogService.DisplayDialogAsync(Constants.SaveData, saveResult.GetAllMessagesFormatted(), null);
                return;
            }

            if (updateStock && _stockChanges.Any())
            {
                // Stock update problems do not undo the save; their messages are appended to the
                // success toast instead.
                var stockResult = _stockService.UpdateStock(_stockChanges);
                if (stockResult.HasMsg())
                    saveResult.AddMessage(stockResult.GetAllMessagesFormatted());
            }

            // Accepting changes after a successful save resets IsChanged, so a second save request
            // just closes the page.
            AcceptChanges();

            // A piece with no customer skips the revisit update.
            if (CurrentEntity.Tiers != null)
                _tiersService.UpdateRevisitInfos(CurrentEntity.Tiers.Id, CurrentEntity.ReVisit, CurrentEntity.Motif);

            // The page closes before the toast and the saved event, so listeners refresh after
            // this page is gone.
            await CloseAsync();

            _dialogService.DisplayToast(Constants.Validation, saveResult.GetAllMessagesFormatted(), Constants.NotifType.Success, Constants.ToastPos.Bottom, null);
            _eventAggregator.GetEvent<EntitySavedEvent>().Publish(SavedEntityName);
        }

        public enum FindeFrom
        {
            FoTiers = 0,
            FoProduits = 1
        }
    }
}
