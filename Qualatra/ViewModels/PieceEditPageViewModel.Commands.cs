/*
 * Exposes the piece edit page's commands, each built once on first read through ??= and cached in
 * its backing field, so bindings keep the same instance. Beyond routing to handlers, the code
 * fills a piece with products and checks stock. AutoFill walks products with a positive Ordre from
 * highest to lowest, adding a line or raising an existing one. CheckAvailability reads the change
 * tracker of Details and reports lines whose stock movement exceeds the product's quantity. SetQte
 * writes to SelectedDetail and then recomputes totals, and Destroy drops the entity's
 * PropertyChanged handler.
 */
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
        public DelegateCommand BarcodeTiersSearchCommand => _barcodeTiersSearchCommand ??= new DelegateCommand(() => ScanTiers(null));

        public DelegateCommand<object> TakeOffDetailCommand => _takeOffDetailCommand ??= new DelegateCommand<object>(TakeOffDetail);

        /// <summary>
        /// The delete swipe of a line: the line is removed and the totals recomputed, as DeleteAll does.
        /// </summary>
        public DelegateCommand<object> DeleteItemCommand => _removeDetailCommand ??= new DelegateCommand<object>(d =>
        {
            // The `as` cast turns a parameter that is not a PieceDetail into null. Totals are
            // recomputed only after the removal so they reflect the remaining lines.
            CurrentEntity.Remove(d as PieceDetail);
            CurrentEntity.CalcTotals();
        });

        public DelegateCommand ClearDetailsCommand => _clearDetailsCommand ??= new DelegateCommand(() => DeleteAll(null));

        public DelegateCommand<object> EditLineCommand => _detailEditCommand ??= new DelegateCommand<object>(DetailEdit);

        public DelegateCommand ValidateCommand => _validateCommand ??= new DelegateCommand(Validate);

        public DelegateCommand QuickAddProduitCommand => _quickAddProduitCommand ??= new DelegateCommand(ExecFindProduit);

        public DelegateCommand QuickSelectTiersCommand => _quickSelectTiersCommand ??= new DelegateCommand(ExecFindTiers);

        public DelegateCommand AutoFillCommand => _autoFillCommand ??= new DelegateCommand(() =>
        {
            // On a piece that is not editable the command does nothing.
            if (!IsEditable()) return;
            AutoFill();
        });

        public DelegateCommand<object> SetQteCommand => _setQteCommand ??= new DelegateCommand<object>(SetQte);

        /// <summary>
        /// Tapping a line's quantity opens the quantity pad for that line.
        /// </summary>
        public DelegateCommand<PieceDetail> QteChangedCommand => _qteChangedCommand ??= new DelegateCommand<PieceDetail>(DisplayQtePadFor);

        /// <summary>
        /// All three must hold: AutoFillPiece is on, either AutoFillPieceAllType is on or the type
        /// is Livraison, and the piece is editable. For example, with AutoFillPiece on, AllType off
        /// and a non-Livraison type, the result is false.
        /// </summary>
        private bool CanAutoFill()
        {
            if (!(AppSettings.AutoFillPiece && (AppSettings.AutoFillPieceAllType || CurrentEntity.Type.Id == (int)Constants.EnumPieceType.Livraison)))
                return false;

            if (!IsEditable())
                return false;

            return true;
        }

        private void AutoFill()
        {
            // A null CurrentEntity makes the comparison with true fail, so the flag is false
            // rather than throwing.
            bool pvsEnabled = CurrentEntity?.Type.UsePvs == true && AppSettings.PromotionEnabled;

            // Products with Ordre 0 or less are left out; Ordre 5 is processed before Ordre 2.
            var availableProducts = _pieceDataService.Get<Produit>(x => x.Ordre > 0).OrderByDescending(x => x.Ordre).ToList();

            if (!availableProducts.Any())
            {
                _notifUserService.DisplayToast(Constants.DataTitle, Constants.NoProdToAdd);
                return;
            }

            availableProducts.ForEach(prod =>
            {
                var packId = 1;

                // Every auto-filled line is built with pack id 1.
                PieceDetail newDet = CreatePieceDetailForProdId(prod.Id, packId);

                var detail = CurrentEntity.Details.FirstOrDefault(x => x.ProduitId == prod.Id);
                if (detail is null)
                {
                    // This return leaves only the lambda for this product. ForEach goes on to the
                    // next product, so later products that already have a line can still be
                    // incremented.
                    if (!LineCountNotExceed())
                        return;

                    AddNewLineAndScan(newDet);
                }
                else
                {
                    // An existing line for the product is not duplicated. Its quantity grows by
                    // the new line's quantity and is then re-applied with the same pvs flag.
                    detail.Qte += newDet.Qte;
                    detail.SetQte(pvsEnabled);
                }
            });
        }

        /// <summary>
        /// Returns true when no shortfall is found. Otherwise it shows the shortfall and returns
        /// false without awaiting the popup or dialog.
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
                    var origin = _pieceDataService.GetById<Produit>(detail.ProduitId);

                    if (origin.Qte < detail.Qte)
                    {
                        var dispo = new DispoInfos { QtePiece = detail.Qte, QteDiff = origin.Qte - detail.Qte };
                        _mapper.Map(origin, dispo);
                        dispoList.Add(dispo);
                    }

                }
            });

            // For an incoming (IsEntree) piece, deleting a line takes back stock that came in.
            // With stock 2 and a deleted line of 5, QteDiff is -3.
            details.DeletedItems.ForEach(detail =>
            {
                if (CurrentEntity.Type.IsEntree)
                {
                    var origin = _pieceDataService.GetById<Produit>(detail.ProduitId);

                    if (origin.Qte < detail.Qte)
                    {
                        var dispo = new DispoInfos { QtePiece = detail.Qte, QteDiff = origin.Qte - detail.Qte };
                        _mapper.Map(origin, dispo);
                        dispoList.Add(dispo);
                    }
                }
            });

            // The tracker's original snapshot gives each changed line's previous quantity. It is
            // matched by ProduitId, and the first match wins.
            var original = CurrentEntity.CastToIChangeTrackable().GetOriginal();

            details.ChangedItems.ForEach(detail =>
            {
                var origin = _pieceDataService.GetById<Produit>(detail.ProduitId);
                var originalDetail = original.Details.FirstOrDefault(x => x.ProduitId == detail.ProduitId);

                // This return skips only the current changed line after the toast. Other lines are
                // still checked.
                if (originalDetail is null || origin is null)
                {
                    _notifUserService.DisplayToast(Constants.DataTitle, Constants.DataCannotBeNull, Constants.NotifType.NtProblem);
                    return;
                }

                if (CurrentEntity.Type.IsSortie)
                {
                    // Only the increase is measured against stock. Original 2, now 10, stock 5:
                    // the increase of 8 exceeds 5, so QteDiff is 10 - 2 - 5 = 3.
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
                    // Here a decrease is measured, since it removes stock that came in. Original
                    // 10, now 4, stock 3: the decrease of 6 exceeds 3, so QteDiff is 10 - 4 - 3 =
                    // 3.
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

            if (dispoList.Any())
            {
                // The setting chooses between a popup page listing each shortfall and a dialog
                // that shows only their count.
                if (AppSettings.AlwaysShowDispoInfos)
                {
                    var navParams = new NavigationParameters { { Constants.DataParam, dispoList } };
                    NavigationService.NavigateAsync(Pages.PopDispoPage, navParams, false, UseAnimation);
                }
                else
                {
                    _ = _notifUserService.DisplayDialogAsync(Constants.DataTitle, $"{Constants.InsufficientStock}: {dispoList.Count}  {Constants.ProdsNotAvailable}");
                }

                return false;
            }

            return true;
        }

        private void NavigateToLineEdit(PieceDetail detail)
        {
            // The line editor receives the detail along with the type's UsePvs, so it can apply
            // the same pricing mode.
            var navParams = new NavigationParameters
            {
                { Constants.EntityDataParam, detail },
                { Constants.UsePvsParam, CurrentEntity.Type.UsePvs}
            };
            ExecEditDetail(navParams);
        }

        /// <summary>
        /// The command parameter carries the quantity as text, and anything that does not parse is
        /// ignored.
        /// </summary>
        private void SetQte(object param)
        {
            // The parsed number, though named packId, becomes the line quantity. For example, "3"
            // sets Qte to 3.
            if (!int.TryParse(param.ToString(), out int packId)) return;

            if (SelectedDetail is null) return;

            SelectedDetail.Qte = packId;
            // Promotions apply only when both the piece type uses pvs and the setting enables
            // them, as in AutoFill.
            SelectedDetail.SetQte(CurrentEntity.Type.UsePvs && AppSettings.PromotionEnabled);
            CurrentEntity.CalcTotals();
        }

        public DelegateCommand<PieceDetail> ShowPriceListCommand => _showPriceListCommand ??= new DelegateCommand<PieceDetail>(ShowProductPvs);

        public DelegateCommand ShowVersementCommand => _showVersementCommand ??= new DelegateCommand(ShowExtraInfos);

        public void Destroy()
        {
            // Unsubscribing keeps the entity's event from holding a reference to this view model
            // after the page is destroyed.
            if (CurrentEntity != null) CurrentEntity.PropertyChanged -= OnEntityPropertyChanged;
        }

        /// <summary>
        /// Matches by line Id, while IsSelectedLineProduct matches by product. Both need SelectedDetail to
        /// be set.
        /// </summary>
        private bool IsSelectedLine(PieceDetail arg) => arg.Id == SelectedDetail.Id;
        private bool IsSelectedLineProduct(PieceDetail arg) => arg.ProduitId == SelectedDetail.ProduitId;
    }
}
