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
                // Vtype tells the scan popup which search context to use; it is set before
                // navigating.
                Vtype = Constants.SearchContext.Vente;
               await NavigationService.NavigateAsync(Pages.PopScanPage, null, useModalNavigation: false, UseAnimation);
            }

        }
        private async void Scan1(object o)
        {
            if (await CheckCameraPermissions())
            {
                Vtype = Constants.SearchContext.EntreeSortie;
                await NavigationService.NavigateAsync(Pages.PopScanPage, null, useModalNavigation: false, UseAnimation);
            }

        }

        /// <summary>
        /// Adds a line's quantity to vs under its product: subtracted for a sortie, added for an
        /// entree. Repeated products accumulate.
        /// </summary>
        private void addsubt(PieceDetail v)
        {
            if (CurrentEntity.Type.IsSortie) {

                if (vs.ContainsKey(v.ProduitId))
                {
                    vs[v.ProduitId] += -1 * v.Qte;
                }
                else
                {
                    vs.Add(v.ProduitId, -1 * v.Qte);
                }
            }
            if (CurrentEntity.Type.IsEntree) {
                if (vs.ContainsKey(v.ProduitId))
                {
                    vs[v.ProduitId] += v.Qte;
                }
                else
                {
                    vs.Add(v.ProduitId, v.Qte);
                }
            }
        }

        /// <summary>
        /// Records the difference between a line's quantity in zr and its quantity in v, with the
        /// sign set by the document type. For a sortie with 10 in zr and 7 in v, vs gets +3; for an
        /// entree it gets -3. Uses Add, so a product already in vs throws.
        /// </summary>
        private void substadd(PieceDetail v, Piece zr)
        {
            var l = zr.Details.FirstOrDefault(a => a.ProduitId == v.ProduitId);

            if (l != null) {
                var vx = l.Qte - v.Qte;

                // Differences within EpsilonDouble are treated as no change and leave vs
                // untouched.
                if (Math.Abs(vx) > Constants.EpsilonDouble) {
                    if (CurrentEntity.Type.IsSortie) {
                        vs.Add(v.ProduitId, vx);
                    }

                    if (CurrentEntity.Type.IsEntree)
                    {
                        vs.Add(v.ProduitId, -1 * vx);
                    }
                }

            }
        }

        private async void DeleteAll(object obj)
        {
            var resp = await _dialogService.DisplayConfirmDialogAsync(Constants.TitleDelete, Constants.DeleteAll);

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
                await _dialogService.DisplayDialogAsync(Constants.Permissions, Constants.CameraPermissions);
                return false;
            }
            else
            {
                return true;

            }
        }

        /// <summary>
        /// Runs the checks in order and stops at the first failure: field rules, then stock
        /// availability, then seller, then save, then sync. Only after saving and syncing does it
        /// ask about lines whose quantity exceeds VendeurMaxBalance, so a "no" there returns false
        /// on a document already saved.
        /// </summary>
        private async Task<bool> Validate()
        {
            var result = await _validator.ValidateAsync(CurrentEntity);

            if (!result.IsValid)
            {
                var errorMessage = new StringBuilder();

                foreach (var error in result.Errors)
                {
                    errorMessage.AppendLine(error.ErrorMessage);
                }

                await _dialogService.DisplayDialogAsync(Constants.Validation, errorMessage.ToString());
                return false;
            }

            // The availability check runs only when AvailabilityCheck() allows it; otherwise stock
            // is not checked at all.
            if (AvailabilityCheck() && !CheckAvailability())
            {
                return false;
            }

            if (CrVendeurId <= 0)
            {
                await _dialogService.DisplayDialogAsync(Constants.Validation, Constants.VendeurNotSpecified);
                return false;
            }
            // The seller is copied onto the entity only after it is known to be positive, just
            // before saving.
            CurrentEntity.VendeurId = CrVendeurId;
            if (!await Save())
            {
                return false;
            }

            if (!await SpecificVentePdcSync())
            {
                return false;
            }

            if (!CurrentEntity.Type.UsePvs)
            {
                return true;
            }

            // Counts lines where Qte is above VendeurMaxBalance; with 0 such lines no confirmation
            // is shown.
            var cvl = CurrentEntity.Details.Count(a => a.Qte > a.VendeurMaxBalance);

            bool resule = false;

            if (cvl > 0)
            {
                resule = await _dialogService.DisplayConfirmDialogAsync(Constants.ErrorDtTitle, Constants.MsgPvInfPmp);
            }

            if (cvl > 0 && !resule)
            {
                return false;
            }

            return true;
        }
    }
}
