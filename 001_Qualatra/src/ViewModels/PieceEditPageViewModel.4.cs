using AutoMapper;
using ChangeTracking;
using FluentValidation.Results;
using Prism.Commands;
using Prism.Common;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Qualatra.Contracts.Validation;
using Qualatra.Core.Entities;
using Qualatra.Core.Entities.Extra;
using Qualatra.Core.Extensions;
using Qualatra.Core.Helpers;
using Qualatra.Core.Services.Data;
using Qualatra.Infrastructure.Interfaces;
using Qualatra.Infrastructure.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;

namespace Qualatra.ViewModels
{
    public partial class PieceEditPageViewModel : NavigationViewModel, IDestructible
    {
        public DelegateCommand BarcodeTiersSearchCommand => pp ??= new DelegateCommand(TiersBarSearch);

        public DelegateCommand<object> TakeOffDetailCommand => wq ??= new DelegateCommand<object>(TakeOffDetail);

        public DelegateCommand ClearDetailsCommand => wr ??= new DelegateCommand(ClearDetails);

        public DelegateCommand<object> EditLineCommand => ws ??= new DelegateCommand<object>(EditLine);

        public DelegateCommand ValidateCommand => wt ??= new DelegateCommand(Validate);

        public DelegateCommand QuickAddProduitCommand => wu ??= new DelegateCommand(QuickAddProduit);

        public DelegateCommand QuickSelectTiersCommand => wv ??= new DelegateCommand(QuickSelectTiers);

        public DelegateCommand AutoFillCommand => ww ??= new DelegateCommand(() =>
        {
            if (!IsEditable()) return;
            AutoFill();
        });

        public DelegateCommand<object> SetQteCommand => wx ??= new DelegateCommand<object>(SetQte);

        private bool CanAutoFill()
        {
            // Auto fill needs the setting on, and applies to type 6 unless the all-types setting
            // is on as well.
            if (!(AppSettings.AutoFillPiece && (AppSettings.AutoFillPieceAllType || CurrentEntity.Type.Id == 6)))
                return false;

            if (!IsEditable())
                return false;

            return true;
        }

        /// <summary>
        /// Adds every product with a positive Ordre, highest first, using pack 1. A product already
        /// on the document gets its quantity added to the existing line instead of a second line.
        /// </summary>
        private void AutoFill()
        {
            bool pvsEnabled = CurrentEntity?.Type.UsePvs == true && AppSettings.PromotionEnabled;

            var availableProducts = nv.Get<Produit>(x => x.Ordre > 0).OrderByDescending(x => x.Ordre).ToList();

            if (!availableProducts.Any())
            {
                cr.DisplayToast(Constants.DataTitle, Constants.NoProdToAdd);
                return;
            }

            availableProducts.ForEach(prod =>
            {
                var packId = 1;

                PieceDetail newDet = EditDetail(prod.Id, packId);

                var detail = CurrentEntity.Details.FirstOrDefault(x => x.ProduitId == prod.Id);
                if (detail is null)
                {
                    // This return only skips the current product inside ForEach. The loop carries
                    // on with the rest.
                    if (!CanAddDetail())
                        return;

                    AddDetail(newDet);
                }
                else
                {
                    // The existing line receives the quantity built for the new line, then
                    // recomputes its quantity and pricing with the promotion flag.
                    detail.Qte += newDet.Qte;
                    detail.SetQte(pvsEnabled);
                }
            });
        }

        /// <summary>
        /// Returns false and shows the shortages when any new, removed or changed line needs more
        /// stock than the product holds. Only tracked changes since loading are checked.
        /// </summary>
        public bool CheckAvailability()
        {
            IList<DispoInfos> dispoList = new List<DispoInfos>();

            var details = CurrentEntity.Details.CastToIChangeTrackableCollection();

            // only take into consideration new details
            details.AddedItems.ForEach(detail =>
            {
                if (CurrentEntity.Type.IsSortie)
                {
                    var origin = nv.GetById<Produit>(detail.ProduitId);

                    if (origin.Qte < detail.Qte)
                    {
                        // QteDiff is negative here. Stock 2 against a line of 5 gives -3, while
                        // the changed-line checks below store a positive shortfall.
                        var dispo = new DispoInfos { QtePiece = detail.Qte, QteDiff = origin.Qte - detail.Qte };
                        _mapper.Map(origin, dispo);
                        dispoList.Add(dispo);
                    }

                }
            });

            // Removing a line from an entry document takes its whole quantity back out of stock,
            // so it is checked the same way as a new line on an exit.
            details.DeletedItems.ForEach(detail =>
            {
                if (CurrentEntity.Type.IsEntree)
                {
                    var origin = nv.GetById<Produit>(detail.ProduitId);

                    if (origin.Qte < detail.Qte)
                    {
                        var dispo = new DispoInfos { QtePiece = detail.Qte, QteDiff = origin.Qte - detail.Qte };
                        _mapper.Map(origin, dispo);
                        dispoList.Add(dispo);
                    }
                }
            });

            // The original snapshot gives the saved quantity of each changed line, so only the
            // difference is weighed against current stock.
            var original = CurrentEntity.CastToIChangeTrackable().GetOriginal();

            details.ChangedItems.ForEach(detail =>
            {
                var origin = nv.GetById<Produit>(detail.ProduitId);
                var originalDetail = original.Details.FirstOrDefault(x => x.ProduitId == detail.ProduitId);

                // A changed line with no saved counterpart or no product is reported and skipped.
                // It adds nothing to the shortage list, so it does not block the result.
                if (originalDetail is null || origin is null)
                {
                    cr.DisplayToast(Constants.DataTitle, Constants.DataCannotBeNull, Constants.NotifType.Error);
                    return;
                }

                if (CurrentEntity.Type.IsSortie)
                {
                    // Only the increase over the saved quantity draws on stock. Example: saved 4,
                    // now 10, stock 5 gives an extra 6, over 5 by 1, so QteDiff is 1.
                    if (originalDetail.Qte < detail.Qte && detail.Qte - originalDetail.Qte > origin.Qte)
                    {
                        var dispo = new DispoInfos
                        {
                            QtePiece = detail.Qte,
                            QteDiff = detail.Qte - originalDetail.Qte - origin.Qte
                        };
                        _mapper.Map(origin, dispo);
                        dispoList.Add(dispo);
                    }
                }

                if (CurrentEntity.Type.IsEntree)
                {
                    // For an entry, lowering the quantity takes back goods already counted in
                    // stock. Example: saved 10, now 3, stock 5 gives a drop of 7, over 5 by 2, so
                    // QteDiff is 2.
                    if (detail.Qte < originalDetail.Qte && originalDetail.Qte - detail.Qte > origin.Qte)
                    {
                        var dispo = new DispoInfos
                        {
                            QtePiece = detail.Qte,
                            QteDiff = originalDetail.Qte - detail.Qte - origin.Qte
                        };
                        _mapper.Map(origin, dispo);
                        dispoList.Add(dispo);
                    }
                }


            });

            // The popup lists each product when the setting asks for it. Otherwise only the count
            // of short products is shown.
            if (dispoList.Any())
            {
                if (AppSettings.AlwaysShowDispoInfos)
                {
                    var navParams = new NavigationParameters { { Constants.DataParam, dispoList } };
                    NavigationService.NavigateAsync(Pages.PopDispoPage, navParams, false, UseAnimation);
                }
                else
                {
                    _ = cr.DisplayDialogAsync(Constants.DataTitle, $"{Constants.InsufficientStock}: {dispoList.Count}  {Constants.ProdsNotAvailable}");
                }

                return false;
            }

            return true;
        }

        private void NavigateToLineEdit(PieceDetail detail)
        {
            var navParams = new NavigationParameters
            {
                { Constants.EntityDataParam, detail },
                { Constants.UsePvsParam, CurrentEntity.Type.UsePvs}
            };
            NavigateToLineEditPage(navParams);
        }

        private async Task PromptForRemise()
        {
            // promp that the tiers is already been set, ask if still want add it
            string result = await cr.DisplayPromptAsync(Constants.TiersTitle2, Constants.TiersDetectedRemise, Constants.Yes, Constants.No, "", 3, Keyboard.Chat);
            if (result != Constants.Yes) return;

            var remise = new Prism.Navigation.NavigationParameters { { Constants.EntityDataParam, CurrentEntity.Tiers.Remise } };
            await NavigationService.NavigateAsync(Pages.RemisePage, remise);
        }

        private async Task PromptConfirmationForTiers()
        {
            // promp that the tiers is already been set, ask if still want add it
            string result = await cr.DisplayPromptAsync(Constants.TiersTitle, Constants.TiersAlreadySet, Constants.Yes, Constants.No, Constants.TiersCode, 7, Keyboard.Chat);
            // Any answer other than the Yes text stops here, so the blank check below only sees
            // that text.
            if (result != Constants.Yes) return;

            // return if empty
            if (string.IsNullOrWhiteSpace(result))
                return;

            // search tierce
            var data = nv.Get<Tiers>(t => t.Code.Contains(result)).Select(t => new LookupItem { Id = t.Id, Label = t.Nom, SubLabel = t.Code ?? "" });
            if (!data.Any())
            {
                cr.DisplayToast(Constants.TiersTitle, Constants.NoTiersFound);
                return;
            }

            var navParams = new NavigationParameters { { Constants.EntityDataParams, data } };
            await NavigationService.NavigateAsync(Pages.LookupPage, navParams);
        }

        /// <summary>
        /// The command parameter carries the pack id as text, and anything that does not parse is
        /// ignored.
        /// </summary>
        private void SetQte(object param)
        {
            if (!int.TryParse(param.ToString(), out int packId)) return;

            if (SelectedDetail is null) return;

            SelectedDetail.SetQte(packId);
        }

        public DelegateCommand<PieceDetail> ShowPriceListCommand => xa ??= new DelegateCommand<PieceDetail>(ShowPriceList);

        /// <summary>
        /// async void, because it is the command handler itself. Navigation errors are not returned
        /// to the caller.
        /// </summary>
        private async void ShowPriceList(PieceDetail arg)
        {
            var navParams = new NavigationParameters
            {
                { Constants.EntityDataParam, arg },
                { Constants.TiersIdParam, CurrentEntity.TiersId }
            };
            await NavigationService.NavigateAsync(Pages.PiecePriceListPage, navParams, animated: UseAnimation);
        }

        public DelegateCommand ShowVersementCommand => xb ??= new DelegateCommand(ShowVersement);

        private async void ShowVersement()
        {
            var navParams = new NavigationParameters
            {
                { Constants.EntityDataParam, CurrentEntity.Versements },
                { Constants.TiersIdParam, CurrentEntity.TiersId }
            };
            await NavigationService.NavigateAsync(Pages.VersementPage, navParams, animated: UseAnimation);
        }

        /// <summary>
        /// Unhooks the entity handler so the page's view model is not kept alive by the entity
        /// after the page is destroyed.
        /// </summary>
        public void Destroy()
        {
            if (CurrentEntity != null) CurrentEntity.PropertyChanged -= OnEntityPropertyChanged;
        }

        /// <summary>
        /// Matches by line Id, while GetPredicate1 matches by product. Both need SelectedDetail to
        /// be set.
        /// </summary>
        private bool GetPredicate(PieceDetail arg) => arg.Id == SelectedDetail.Id;
        private bool GetPredicate1(PieceDetail arg) => arg.ProduitId == SelectedDetail.ProduitId;
    }
}
