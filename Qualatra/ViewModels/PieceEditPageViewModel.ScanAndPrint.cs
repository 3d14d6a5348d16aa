using Plugin.Permissions.Abstractions;
using Prism.Navigation;
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Qualatra.Core.Entities;
using Qualatra.Core.Helpers;
using Qualatra.Infrastructure.ViewModels;

namespace Qualatra.ViewModels
{
    public partial class PieceEditPageViewModel: NavigationViewModel, IDestructible
    {
        private async Task Print(object obj)
        {
            var parameters = new NavigationParameters {
                { Constants.IdParam, CurrentEntity.Id }
            };

            var page = CurrentEntity.IsChrgDechrg ? $"{Pages.NavigationPage}/{Pages.ChargementShowPage}" : $"{Pages.NavigationPage}/{Pages.PieceShowPage}";
           
            await NavigationService.NavigateAsync(page, parameters, useModalNavigation: false, UseAnimation);
        }

       
        private async void Scan(object o)
        {
            if (await CheckCameraPermissions())
            {
                // _searchContext tells CollectData which search the returned barcode feeds; it is
                // set before navigating.
                _searchContext = Constants.SearchContext.ScProduit;
               await NavigationService.NavigateAsync(Pages.PopScanPage, null, useModalNavigation: false, UseAnimation);
            }

        }
        private async void ScanTiers(object o)
        {
            if (await CheckCameraPermissions())
            {
                _searchContext = Constants.SearchContext.ScTiers;
                await NavigationService.NavigateAsync(Pages.PopScanPage, null, useModalNavigation: false, UseAnimation);
            }

        }

        /// <summary>
        /// Adds a line's quantity to _stockChanges under its product: subtracted for a sortie, added for an
        /// entree. Repeated products accumulate.
        /// </summary>
        private void AddLineStockChange(PieceDetail detail)
        {
            if (CurrentEntity.Type.IsSortie) {

                if (_stockChanges.ContainsKey(detail.ProduitId))
                {
                    _stockChanges[detail.ProduitId] += -1 * detail.Qte;
                }
                else
                {
                    _stockChanges.Add(detail.ProduitId, -1 * detail.Qte);
                }
            }
            if (CurrentEntity.Type.IsEntree) {
                if (_stockChanges.ContainsKey(detail.ProduitId))
                {
                    _stockChanges[detail.ProduitId] += detail.Qte;
                }
                else
                {
                    _stockChanges.Add(detail.ProduitId, detail.Qte);
                }
            }
        }

        /// <summary>
        /// Records the difference between a line's quantity in original and its quantity in detail, with the
        /// sign set by the document type. For a sortie with 10 in original and 7 in detail, _stockChanges gets +3; for an
        /// entree it gets -3. Uses Add, so a product already in _stockChanges throws.
        /// </summary>
        private void AddChangedLineStockChange(PieceDetail detail, Piece original)
        {
            var originalLine = original.Details.FirstOrDefault(a => a.ProduitId == detail.ProduitId);

            if (originalLine != null) {
                var qteDiff = originalLine.Qte - detail.Qte;

                // Differences within EpsilonDouble are treated as no change and leave _stockChanges
                // untouched.
                if (Math.Abs(qteDiff) > Constants.EpsilonDouble) {
                    if (CurrentEntity.Type.IsSortie) {
                        _stockChanges.Add(detail.ProduitId, qteDiff);
                    }

                    if (CurrentEntity.Type.IsEntree)
                    {
                        _stockChanges.Add(detail.ProduitId, -1 * qteDiff);
                    }
                }

            }
        }

        private async void DeleteAll(object obj)
        {
            var resp = await _notifUserService.DisplayConfirmDialogAsync(Constants.TitleDelete, Constants.DeleteAll);

            if (!resp)
            {
                return;
            }
            // Totals are recalculated after clearing so they do not keep the old sums.
            CurrentEntity.ClearAll();
            CurrentEntity.CalcTotals();
        }

        private async Task<bool> CheckCameraPermissions()
        {
            var status = await _permissionService.CheckStatus(Constants.PermissionEnum.Camera);

            if (status != PermissionStatus.Granted)
            {
                await _notifUserService.DisplayDialogAsync(Constants.Permissions, Constants.CameraPermissions);
                return false;
            }
            else
            {
                return true;

            }
        }
    }
}
