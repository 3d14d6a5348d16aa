/*
 * Looks up products and tiers from the typed keywords and opens the finder, item-picker,
 * quantity-pad and line-edit pages for a piece being edited. Each lookup first tries the codes,
 * then falls back to a keyword search when the matching setting allows it, and ends in one of four
 * ways: it applies a single match, opens a picker for several matches, opens the full finder, or
 * shows a toast. _from is shared state and records whether a product or a tiers lookup is waiting
 * for a result. Every path that leaves for another page sets it before navigating.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Prism.Navigation;
using Qualatra.Core.Entities;
using Qualatra.Core.Entities.Extra;
using Qualatra.Core.Extensions;
using Qualatra.Core.Helpers;
using Qualatra.Infrastructure.ViewModels;

namespace Qualatra.ViewModels
{
    public partial class PieceEditPageViewModel : NavigationViewModel, IDestructible
    {
        /// <summary>
        /// Opens the product finder, passing the typed keyword only when there is one, so the
        /// finder starts empty otherwise. _from is set first so the result coming back from the
        /// finder is applied as a product.
        /// </summary>
        private async void ClickFindProduit()
        {
            // Pieces that cannot be edited ignore the click entirely.
            if (IsEditable())
            {
                _from = FindeFrom.FoProduits;

                var navParams = new NavigationParameters();
                // The parameter set is non-empty only when a keyword was added, so the branch
                // below passes null rather than an empty set when there is no keyword.
                if (Keyword.HasValue()) navParams.Add(Constants.FinderKeywordParam, Keyword);
                if (navParams.Any()) await NavigationService.NavigateAsync(Pages.ProduitFinderPage, navParams, false, UseAnimation);
                else await NavigationService.NavigateAsync(Pages.ProduitFinderPage, null, false, UseAnimation);
            }
        }

        /// <summary>
        /// The outcome is chosen by Success and by the message ids on the result, not by how many
        /// items came back.
        /// </summary>
        private async void ExecFindProduit()
        {
            // Lookup order is code first, then keyword if _searckByKw allows it. An
            // empty keyword or a locked piece does nothing.
            if (IsEditable() && Keyword.HasValue())
            {
                // produit is used only on success, and produits only when the result carries the
                // multiple-items message id.
                var opRes = _produitDataService.FindOneByCodes(Keyword, out var produit, out var produits);

                if (opRes.Success)
                {
                    // A success with no product is treated as an error, not as a "not found".
                    if (produit is null) throw new ArgumentNullException();
                    AddOrcreateDetailWithProductId(produit.Id);
                    return;
                }
                
                // Several products share the code, so the user picks one. _from must be set
                // before navigating so the picker's result is routed to products.
                if(opRes.MessagesContains(Constants.IdSearchMultipleItemsFound))
                {
                    _from = FindeFrom.FoProduits;

                    // Each candidate becomes a LookupItem holding its Id, with Designation as the
                    // label and Code as the sub-label. The picker opens without animation.
                    var items = produits.Select(a => new LookupItem { Id = a.Id, Label = a.Designation, SubLabel = a.Code }).ToList();

                    var navParams = new NavigationParameters();
                    navParams.Add(Constants.ItemsParam, items);
                    await NavigationService.NavigateAsync(Pages.SelectItemPage, navParams, false, false);
                }
                else if(opRes.MessagesContains(Constants.IdSearchNoItemFound))
                {
                    // When _searckByKw is off, a code miss goes straight to the "not found" toast.
                    if (_searckByKw)
                    {
                        opRes = _produitDataService.FindOneByKeyword(Keyword, out produit, out produits);

                        if (opRes.Success)
                        {
                            if (produit is null) throw new ArgumentNullException();
                            AddOrcreateDetailWithProductId(produit.Id);
                            return;
                        }

                        if (opRes.MessagesContains(Constants.IdSearchMultipleItemsFound))
                        {
                            // Several keyword matches open the full finder or just warn, depending
                            // on _dispAdvSrch. It returns early so the "not found"
                            // toast below is not also shown.
                            if (_dispAdvSrch) ClickFindProduit();
                            else _notifUserService.DisplayToast(Constants.TitleSearchNoun, Constants.MultipleProduitsFound);
                            return;
                        }
                    }

                    // This toast shows when keyword search is disabled, or when the keyword search
                    // neither succeeded nor returned several matches.
                    _notifUserService.DisplayToast(Constants.TitleSearchNoun, Constants.ProduitNotFound);
                }
                else
                {
                    // Any other failure shows the data service's own messages.
                    _notifUserService.DisplayToast(Constants.TitleSearchNoun, opRes.GetAllMessagesFormatted());
                }
            }
        }

        /// <summary>
        /// The extra check applies only to IsChrgDechrg pieces. For other piece types, the call
        /// goes straight to NavigateToTiersFinder.
        /// </summary>
        private async void GetFindTiers()
        {
            if (CurrentEntity.IsChrgDechrg)
            {
                var isAdmin = _userManagerService.CanAccess("v.comptes.tiers.modifier");
                // Navigation is blocked only when all three conditions hold: a tiers is already
                // set, the piece has at least one line, and the user lacks
                // "v.comptes.tiers.modifier". A piece with no lines lets any user pick a tiers.
                if (CurrentEntity.Tiers != null && CurrentEntity.Details.Any() && !isAdmin)
                {
                    await _notifUserService.DisplayDialogAsync(Constants.AccessDeniedTitle, Constants.ChangeTiersAccessDenied);
                    return;
                }
            }

            await NavigateToTiersFinder();
        }

        private async Task NavigateToTiersFinder()
        {
            if (IsEditable())
            {
                _from = FindeFrom.FoTiers;

                var navParams = new NavigationParameters();
                // The tiers type and the IsSpecial flag both come from the piece type. This
                // narrows the finder the same way the predicates in ExecFindTiers narrow the
                // direct lookup.
                navParams.Add(Constants.TiersTypeId, Utils.GetTypeTiersIdFromPieceTypeId(CurrentEntity.Type.Id));
                navParams.Add(Constants.IsTiersSpecialParam, CurrentEntity.Type.IsSpecial);
                // The keyword is optional here too. Without it, the finder opens with no keyword
                // parameter.
                if (KeywordTiers.HasValue()) navParams.Add(Constants.FinderKeywordParam, KeywordTiers);

                await NavigationService.NavigateAsync(Pages.TiersFinderPage, navParams, false, UseAnimation);
            }
        }

        /// <summary>
        /// This runs without a IsEditable check, unlike the product search. It also skips the
        /// loaded-lines permission check done in GetFindTiers.
        /// </summary>
        private async void ExecFindTiers()
        {
            // An empty tiers keyword does nothing.
            if (KeywordTiers.HasValue())
            {
                // The type is compared as a number: LiteDB reads a captured enum as its name.
                var enumId = (int)Utils.GetTypeTiersEnumIdFromPieceTypeId(CurrentEntity.Type.Id);
                var tiersSearchParams = new TiersSearchParams { SearchKeywords = KeywordTiers };
                // Both FindOneByCodes and FindOneByKeyword receive these same predicates. A match
                // must therefore share the piece's special flag and tiers type.
                tiersSearchParams.Predicates.Add(item => item.IsSpecial == CurrentEntity.Type.IsSpecial);
                tiersSearchParams.Predicates.Add(item => item.Type == enumId);

                var opRes = _tiersDataService.FindOneByCodes(tiersSearchParams, out var tiers, out var foundTiers);

                if (opRes.Success)
                {
                    if (tiers is null) throw new ArgumentNullException();
                    GetTiersFromBdd(tiers);
                    return;
                }

                if (opRes.MessagesContains(Constants.IdSearchMultipleItemsFound))
                {
                    _from = FindeFrom.FoTiers;

                    // Tiers candidates are labelled by Nom instead of Designation, with Code as
                    // the sub-label.
                    var items = foundTiers.Select(a => new LookupItem { Id = a.Id, Label = a.Nom, SubLabel = a.Code }).ToList();

                    var navParams = new NavigationParameters();
                    navParams.Add(Constants.ItemsParam, items);
                    await NavigationService.NavigateAsync(Pages.SelectItemPage, navParams, false, false);
                }
                else if (opRes.MessagesContains(Constants.IdSearchNoItemFound))
                {
                    if (_tiersSearckByKw)
                    {
                        // Here _from is set before the keyword search, unlike the product path,
                        // and it stays set even when a single match is applied directly.
                        _from = FindeFrom.FoTiers;

                        opRes = _tiersDataService.FindOneByKeyword(tiersSearchParams, out tiers, out foundTiers);

                        if (opRes.Success)
                        {
                            if (tiers is null) throw new ArgumentNullException();
                            GetTiersFromBdd(tiers);
                            return;
                        }

                        if (opRes.MessagesContains(Constants.IdSearchMultipleItemsFound))
                        {
                            // Several keyword matches open the full finder or just warn, depending
                            // on _tiersDispAdvSrch. It returns early so only one toast is
                            // shown.
                            if (_tiersDispAdvSrch) GetFindTiers();
                            else _notifUserService.DisplayToast(Constants.TitleSearchNoun, Constants.MultipleTiersFound);
                            return;
                        }
                    }

                    // This toast shows when keyword search is off, or when the keyword search
                    // ended in neither success nor several matches.
                    _notifUserService.DisplayToast(Constants.TitleSearchNoun, Constants.TiersNotFound);
                }
                else
                {
                    _notifUserService.DisplayToast(Constants.TitleSearchNoun, opRes.GetAllMessagesFormatted());
                }
            }
        }

        private async void ExecEditQte(object param)
        {
            var navParams = new NavigationParameters();

            // A PieceDetail passed as the command parameter takes priority over SelectedDetail. If
            // neither is available, the detail edited last is reused.
            if (param is PieceDetail detail) _editedDetail = detail;
            else if (SelectedDetail != null) _editedDetail = SelectedDetail;

            // Colis mode needs both a Colisage on the detail and the setting. For example, a
            // detail with a Colisage while the setting is off sends Qte and no mode flag.
            var isColis = _editedDetail.Colisage != null && _useQteColisIfProduitGereParColis; 
            navParams.Add(Constants.QteParam, isColis ? _editedDetail.QteColis : _editedDetail.Qte);
            // The flag is only added in colis mode. It is absent, not false, otherwise.
            if (isColis) navParams.Add(Constants.IsModeColisParam, true);

            await NavigationService.NavigateAsync(Pages.PopQtePad, navParams, false, UseAnimation);
        }

        private async void ExecEditDetail(NavigationParameters navParams)
        {
            // An empty parameter set does nothing, so the detail page is never opened without
            // data.
            if (navParams.Any()) await NavigationService.NavigateAsync(Pages.PieceDetailEditPage, navParams, false, UseAnimation);
        }
    }
}
