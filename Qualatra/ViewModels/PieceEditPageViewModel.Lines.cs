/*
 * Applies values returned from other pages to the lines of the piece being edited, then
 * recalculates the piece totals. CollectData is the entry point: it checks the returned parameter
 * keys in a fixed order and hands the first one found to a helper that edits, adds or reprices a
 * line, or changes the piece header. Products arrive by id from the finder, a scan or a new
 * product: an existing line is opened in the line editor, sent to the quantity-option popup or
 * incremented, and a missing one is built from stored product, price and packaging data. Shared
 * fields link the round trips: _from and _searchContext tell how a returned id or barcode is used,
 * _qteOptionProductId holds the product waiting for a popup choice, and _keywordFromScan marks a
 * keyword to clear after the product is added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using DryIoc;
using Prism.Commands;
using Prism.Navigation;
using Qualatra.Core;
using Qualatra.Core.Entities;
using Qualatra.Core.Entities.Extra;
using Qualatra.Core.Extensions;
using Qualatra.Core.Helpers;
using Qualatra.Core.Services.Data;
using Qualatra.Infrastructure.Helpers;
using Qualatra.Infrastructure.Interfaces;
using Qualatra.Infrastructure.ViewModels;
using Qualatra.Views;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Essentials;
using ZXing.Net.Mobile.Forms;
using static Qualatra.Core.Helpers.Constants;
using Cte = Qualatra.Core.Helpers.Constants;

namespace Qualatra.ViewModels;

public partial class PieceEditPageViewModel : NavigationViewModel, IDestructible
{
    /// <summary>
    /// Picks the wording from whether the piece is unsaved (Id zero or below) and from its type;
    /// for loading pieces only type ids 13 and 14 have a title, and any other id throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    private void SetTitle()
    {
        if (CurrentEntity.Id <= 0)
        {
            if (CurrentEntity.IsChrgDechrg)
            {
                Title = CurrentEntity.Type.Id switch
                {
                    13 => $@"Sortie {TitleAdd} Chargement",
                    14 => $@"Entrée {TitleAdd} Chargement",
                    _ => throw new ArgumentOutOfRangeException()
                };
                return;
            }

            Title = $@"{CurrentEntity.Type.Abr} {TitleAdd} Chargement";
        }
        else
        {
            if (CurrentEntity.IsChrgDechrg)
            {
                Title = CurrentEntity.Type.Id switch
                {
                    13 => $@"Sortie {TitleModify} Chargement",
                    14 => $@"Entrée {TitleModify} Chargement",
                    _ => throw new ArgumentOutOfRangeException()
                };
                return;
            }

            Title = $@"{CurrentEntity.Type.Abr} {TitleModify} Chargement";
        }
    }

    /// <summary>
    /// Only the first key found in this order is handled, so a parameter set that holds, for
    /// example, both QteParam and EntityDataParam only applies the quantity.
    /// </summary>
    protected override void CollectData(INavigationParameters parameters)
    {
        if (!parameters.Any()) return;

        if (parameters.ContainsKey(Cte.OptQteParam))
        {
            // The option chosen in the quantity popup; it applies to the product stored in
            // _qteOptionProductId when the popup was opened.
            var qteId = (int)parameters[Cte.OptQteParam];

            SetQteRelativeToSelectedLine(qteId);

            return;
        }

        // Promotion pricing is passed to the quantity setters only when the entity exists, its
        // type uses Pvs and promotions are enabled.
        var usePrc = CurrentEntity != null! && CurrentEntity.Type.UsePvs && AppSettings.PromotionEnabled;

        if (parameters.ContainsKey(Cte.QteParam))
        {
            // The quantity pad result goes to _editedDetail, which must already be set when the
            // pad returns; for a line with packaging, when the setting is on, the value counts
            // packages rather than units.
            if (_editedDetail!.Colisage != null! && _useQteColisIfProduitGereParColis)
            {
                _editedDetail.QteColis = (double)parameters[Cte.QteParam];

                _editedDetail.SetQteColis(usePrc);
            }
            else
            {
                _editedDetail!.Qte = (double)parameters[Cte.QteParam];

                _editedDetail.SetQte(usePrc);
            }

            // Totals are recalculated after every line change so the header amounts follow the
            // edited line.
            CurrentEntity!.CalcTotals();
            return;
        }

        if (parameters.ContainsKey(Cte.EntityDataParam))
        {
            var entityData = (PieceDetail)parameters[Cte.EntityDataParam];

            if (entityData == null!)
            {
                _notifUserService.DisplayToast(
                    Cte.DataTitle,
                    Cte.DataCannotBeNull,
                    NotifType.NtProblem,
                    ToastPos.Top);
                return;
            }

            // A returned line whose Id and product match an existing one is merged into it in place
            // (unsaved lines all have Id 0); any other is a new line, subject to the line cap.
            var line = CurrentEntity!.Details.FirstOrDefault(w => w.Id == entityData.Id && w.ProduitId == entityData.ProduitId);

            if (line != null!)
            {
                // Mapping onto the existing instance keeps the same object in Details, then the
                // line and the piece totals are recomputed from the copied values.
                _mapper.Map(entityData, line);

                line.Calc(CurrentEntity.Type.UsePvs);
                CurrentEntity.CalcTotals();
            }
            else
            {
                // LineCountNotExceed has already shown the toast, so the returned line is simply
                // dropped.
                if (!LineCountNotExceed()) return;

                AddNewLineAndScan(entityData);
                if (AppSettings.PieceDisplayQtePadAfterInsert) DisplayQtePadFor(entityData);
            }
        }
        else
        {
            if (parameters.ContainsKey(Cte.SelectedEntityIdParam))
            {
                // The meaning of this id depends on _from, set by the finder that was opened.
                UpdateSelectedItemInSearchContext((int)parameters[Cte.SelectedEntityIdParam]);
            }
            else
            {
                if (parameters.ContainsKey(Cte.BarcodeParam))
                {
                    var barcode = (string)parameters[Cte.BarcodeParam];

                    SearchByBarcode(barcode);
                }
                else
                {
                    if (parameters.ContainsKey(Cte.NewTiersIdParam))
                    {
                        _ = (int)parameters[Cte.NewTiersIdParam];
                    }
                    else
                    {
                        if (parameters.ContainsKey(Cte.NewProduitIdParam))
                        {
                            var newProdId = (int)parameters[Cte.NewProduitIdParam];
                            AddOrcreateDetailWithProductId(newProdId);
                        }
                        else
                        {
                            if (parameters.ContainsKey(Cte.DataParam))
                            {
                                // The chosen price is applied to _selectedDetail, which must be
                                // set before the price page is opened.
                                var priceInfos = (PriceInfos)parameters[Cte.DataParam];
                                SetSpecialPrice(priceInfos);
                            }
                            else
                            {
                                if (parameters.ContainsKey(Cte.PceExtraInfosParam))
                                {
                                    ProcessExtraInfos(
                                        parameters.GetValue<PieceExtraInfosResult>(Cte.PceExtraInfosParam));
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Copies the three returned header values together and recalculates once, so the totals
    /// reflect all of them.
    /// </summary>
    private void ProcessExtraInfos(PieceExtraInfosResult e)
    {
        CurrentEntity.Versement = e.Versement;
        CurrentEntity.Timbre = e.Timbre;
        CurrentEntity.RistPourcent = e.RistPourcent;
        CurrentEntity.CalcTotals();
    }

    private void DisplayQtePadFor(PieceDetail line)
    {
        ExecEditQte(line);
    }

    /// <summary>
    /// PuHtInit is set before SetPuHtInit runs, so the line is recomputed from the new price and
    /// tariff index.
    /// </summary>
    private void SetSpecialPrice(PriceInfos priceInfo)
    {
        _selectedDetail!.TarifIdx = priceInfo.TarifIdx;
        _selectedDetail.PuHtInit = priceInfo.Price;
        _selectedDetail.SetPuHtInit();

        CurrentEntity.CalcTotals();
    }

    /// <summary>
    /// Inserting at index 0 puts the newest line at the top of the list.
    /// </summary>
    private bool AddNewLineAndScan(PieceDetail newDetail)
    {
        CurrentEntity.Details.Insert(0, newDetail);
        CurrentEntity.CalcTotals();

        ClearKeyword();

        return true;
    }

    /// <summary>
    /// Only a non-empty keyword that came from a scan is cleared; a typed keyword is kept as is.
    /// </summary>
    private void ClearKeyword()
    {
        var isBarcode = Keyword.HasValue();

        if (_keywordFromScan && isBarcode)
        {
            Keyword = string.Empty;
            _keywordFromScan = false;
        }
    }

    /// <summary>
    /// Ids of zero or below are ignored; a tiers id sets the piece's tiers, a product id adds or
    /// updates a line, and any other _from value does nothing.
    /// </summary>
    private void UpdateSelectedItemInSearchContext(int id)
    {
        if (id <= 0) return;

        switch (_from)
        {
            case FindeFrom.FoTiers:
            {
                var tiers = _pieceDataService.GetById<Tiers>(id);
                GetTiersFromBdd(tiers);
                break;
            }
            case FindeFrom.FoProduits:
                AddOrcreateDetailWithProductId(id);
                break;
        }
    }

    /// <summary>
    /// _qteOptionProductId must be above zero, meaning a product was stored when the popup was
    /// opened.
    /// </summary>
    private void SetQteRelativeToSelectedLine(int qteId)
    {
        if (_qteOptionProductId <= 0)
        {
            _notifUserService.DisplayToast(Cte.DataTitle, Cte.DataMustBeGtZero);
            return;
        }

        InvokeSetQteCommandWithSelectedOption(_qteOptionProductId, qteId);
    }

    /// <summary>
    /// For a product already on the piece, the line editor takes priority, then the option popup,
    /// then a plain increment; for example, scanning the same product twice with neither setting on
    /// raises its Qte from 1 to 2. A new product line is built, then either opened in the editor or
    /// added under the line cap.
    /// </summary>
    private void AddOrcreateDetailWithProductId(int productId)
    {
        var line = CurrentEntity.Details.FirstOrDefault(w => w.ProduitId == productId);

        if (line != null!)
        {
            if (!CurrentEntity.IsChrgDechrg && _alwaysShowPieceDetailEditPage)
            {
                NavigateToLineEdit(line);
                return;
            }

            if (AppSettings.AlwaysDisplayAddOptionsPiece)
            {
                // Stored so that the option returned through OptQteParam is applied to this
                // product.
                _qteOptionProductId = productId;
                _ = NavigationService.NavigateAsync(Pages.PopQteOptionPage, null, false, UseAnimation);
                return;
            }

            IncrementSelectedQte(productId);
            return;
        }

        var prod = line ?? CreatePieceDetailForProdId(productId);

        if (prod == null!) throw new ArgumentNullException(Cte.DataCannotBeNull);

        if (!CurrentEntity.IsChrgDechrg && _alwaysShowPieceDetailEditPage)
        {
            // Zeroed so the editor opens with no quantity instead of the default of 1.
            prod.QteColis = 0;
            prod.Qte = 0;

            NavigateToLineEdit(prod);
            return;
        }

        if (!LineCountNotExceed()) return;

        if (AddNewLineAndScan(prod))
        {
            if (AppSettings.PieceDisplayQtePadAfterInsert) DisplayQtePadFor(prod);
        }
    }

    /// <summary>
    /// True when another line may be added; unless ph is set, a piece already holding wm lines is
    /// refused with a toast, for example the 50th line passes when wm is 50 but the 51st does not.
    /// </summary>
    private bool LineCountNotExceed()
    {
        if (ph) return true;

        if (CurrentEntity.Details.Count >= wm)
        {
            _notifUserService.DisplayToast(Cte.AppNameTitle, Cte.MaxReached);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Returns null, after a toast, when the product id is not found; otherwise it copies the
    /// product fields, takes the tariff index and price for the current tiers and piece type, adds
    /// the tax, any price history and packaging, then sets the quantity.
    /// </summary>
    private PieceDetail? CreatePieceDetailForProdId(int productId, double qte = 1)
    {
        var usePrc = CurrentEntity != null! && CurrentEntity.Type.UsePvs && AppSettings.PromotionEnabled;

        var prod = _pieceDataService.GetById<Produit>(productId);

        if (prod == null!)
        {
            _notifUserService.DisplayToast(Cte.DataTitle, Cte.DataCannotBeNull);
            return null;
        }

        var priceResult = _pieceDataService.GetPrice(CurrentEntity!.Tiers, CurrentEntity.Type.Id, prod.Id);

        var detail = new PieceDetail
        {
            ProduitId = prod.Id,
            ProduitCode = prod.Code,
            ProduitRef = prod.Reference,
            ProduitCb = prod.CodeBarre,
            ProduitDesign = prod.Designation,
            ProduitOrigId = prod.OriginId,
            ProduitTaxeId = prod.TaxeId,
            ProduitPrixVente1 = prod.PrixVente1,
            ProduitPrixVente2 = prod.PrixVente2,
            ProduitPrixVente3 = prod.PrixVente3,
            ProduitPrixVente4 = prod.PrixVente4,
            ProduitPrixVente5 = prod.PrixVente5,
            ProduitPmp = prod.Pmp,
            ProduitFamKey = prod.FamKey,
            ProdSousFamKey = prod.SousFamKey.GetValueOrDefault(),
            ProduitEmplKey = prod.EmplKey,
            ProdStatusKey = prod.StatutKey,
            ProdMarqueKey = prod.MarqueKey,
            ProdFullPathPhoto = prod.FullPathPhoto,

            TarifIdx = priceResult.TarifIdx,
            PuHtInit = priceResult.Price,
            Taxe = _pieceDataService.GetById<Taxe>(prod.TaxeId),
            PromoId = prod.PromoId
        };

        ProcessHistoPriceOnDetail(detail);

        // Only the first packaging record of the product's origin is used.
        var colis = _pieceDataService.Get<Colisage>(w => w.ProduitOriginId == prod.OriginId).ToList()
            .FirstOrDefault(w => w.ProduitOriginId == prod.OriginId);

        // With packaging and the setting on, qte counts packages; otherwise it is a unit quantity.
        if (colis != null! && _useQteColisIfProduitGereParColis)
        {
            detail.Colisage = colis;
            detail.QteColis = qte;

            detail.SetQteColis(usePrc);
        }
        else
        {
            detail.Qte = qte;
            detail.SetQte(usePrc);
        }

        return detail;
    }

    private void ProcessHistoPriceOnDetail(PieceDetail detail)
    {
        // Price history is added only for the four client piece types listed here and only when
        // ShowHistoPrice is enabled.
        if (CurrentEntity.Type.Id is not ((int)Cte.EnumPieceType.Livraison or (int)Cte.EnumPieceType.RetClient or (int)Cte.EnumPieceType.ProformaClient or (int)Cte.EnumPieceType.CommandeClient) || !AppSettings.ShowHistoPrice) return;

        var lastInfos = _pieceDataService.GetLastInfos(CurrentEntity.Tiers.OriginId, detail.ProduitOrigId);

        if (lastInfos == null!) return;

        detail.LastPrice = lastInfos.LastPrice;
        detail.LastQte = lastInfos.LastQte;
        detail.LastDate = lastInfos.LastDate;
    }

    /// <summary>
    /// The copy is repriced for the current tiers and piece type, then its quantity is recomputed
    /// without promotion pricing.
    /// </summary>
    private PieceDetail GetDetailToDuplicateClone(PieceDetail data)
    {
        var detail = _mapper.Map<PieceDetail, PieceDetail>(data);

        var priceSettings = _pieceDataService.GetPrice(CurrentEntity.Tiers, CurrentEntity.Type.Id, data.ProduitId);

        detail.TarifIdx = priceSettings.TarifIdx;
        detail.PuHtInit = priceSettings.Price;
        detail.SetQte(false);

        return detail;
    }

    /// <summary>
    /// Adds one package or one unit depending on packaging and the setting; an unknown product id
    /// changes nothing.
    /// </summary>
    private void IncrementSelectedQte(int productId)
    {
        var usePrc = CurrentEntity != null! && CurrentEntity.Type.UsePvs && AppSettings.PromotionEnabled;

        var line = CurrentEntity!.Details.FirstOrDefault(w => w.ProduitId == productId);

        if (line == null!) return;

        if (_useQteColisIfProduitGereParColis && line.Colisage != null!)
        {
            line.QteColis += 1;
            line.SetQteColis(usePrc);
        }
        else
        {
            line.Qte += 1;
            line.SetQte(usePrc);
        }

        CurrentEntity.CalcTotals();

        ClearKeyword();
    }

    /// <summary>
    /// The option is cast to QteOption: QoAdd adds one and QoOverwrite sets the quantity to one;
    /// other values leave the line as it is but totals are still recalculated.
    /// </summary>
    private void InvokeSetQteCommandWithSelectedOption(int productId, int option = 0)
    {
        var usePrc = CurrentEntity != null! && CurrentEntity.Type.UsePvs && AppSettings.PromotionEnabled;

        var line = CurrentEntity!.Details.FirstOrDefault(w => w.ProduitId == productId);

        if (line == null!)
        {
            _notifUserService.DisplayToast(Cte.DataTitle, Cte.DataCannotBeNull);
            return;
        }

        switch ((QteOption)option)
        {
            case QteOption.QoAdd:
                if (_useQteColisIfProduitGereParColis && line.Colisage != null!)
                {
                    line.QteColis += 1;
                    line.SetQteColis(usePrc);
                }
                else
                {
                    line.Qte += 1;
                    line.SetQte(usePrc);
                }

                break;

            case QteOption.QoOverwrite:
                // Overwrite sets the package count only when the setting is on and the line has
                // packaging; in every other case Qte is set.
                if (_useQteColisIfProduitGereParColis)
                {
                    if (line.Colisage != null!)
                    {
                        line.QteColis = 1;

                        line.SetQteColis(usePrc);
                    }
                    else
                    {
                        line.Qte = 1;
                        line.SetQte(usePrc);
                    }
                }
                else
                {
                    line.Qte = 1;

                    line.SetQte(usePrc);
                }

                break;
        }

        CurrentEntity.CalcTotals();
        ClearKeyword();
    }

    /// <summary>
    /// The barcode is routed by _searchContext; a product barcode sets _keywordFromScan so
    /// ClearKeyword empties the keyword once the product is added.
    /// </summary>
    private void SearchByBarcode(string barcode)
    {
        if (!barcode.HasValue()) return;

        switch (_searchContext)
        {
            case SearchContext.ScTiers:
                KeywordTiers = barcode;
                SearchTiersByKeyWordCommand();
                return;

            case SearchContext.ScProduit:
                _keywordFromScan = true;
                Keyword = barcode;
                break;

            default:
                _notifUserService.DisplayToast(Cte.DataTitle, Cte.InvalidSearhcContext);
                return;
        }

        SearchProductByKeyWordCommand();
    }

    /// <summary>
    /// Refreshes the edit command's enabled state after the selection or lines change.
    /// </summary>
    protected void InvalidateCommands()
    {
        EditLineCommand.RaiseCanExecuteChanged();
    }

    private async void SearchTiersByKeyWordCommand()
    {
        // The finder's choice comes back through _from, so it must say what is being chosen.
        _from = FindeFrom.FoTiers;
        await NavigationService.NavigateAsync(Pages.TiersFinderPage, new NavigationParameters
        {
            {Cte.FinderKeywordParam, KeywordTiers}
        });
    }

    private void GetTiersFromBdd(Tiers tiers)
    {
        CurrentEntity.SetTiers(tiers);
    }

    private async void SearchProductByKeyWordCommand()
    {
        // Marks the finder as a product search so the returned id is added as a line.
        _from = FindeFrom.FoProduits;
        await NavigationService.NavigateAsync(Pages.ProduitFinderPage, new NavigationParameters
        {
            {Cte.FinderKeywordParam, Keyword}
        });
    }

    /// <summary>
    /// Loading pieces need no tiers; any other piece must have one before a line is chosen or
    /// added.
    /// </summary>
    private bool CheckBeforeSelectOrAddNewDetail()
    {
        if (CurrentEntity.IsChrgDechrg) return true;

        if (CurrentEntity.Tiers == null!)
        {
            _notifUserService.DisplayToast(Cte.DataTitle, Cte.ChooseTiers);
            return false;
        }

        return true;
    }

    public Mode SelectedMode
    {
        get => _selectedMode;
        set => SetProperty(ref _selectedMode, value);
    }

    public int SelectedIndex
    {
        get => _selectedIndex;
        set => SetProperty(ref _selectedIndex, value);
    }

    /// <summary>
    /// Each command is created on first access and the same instance is returned afterwards.
    /// </summary>
    public DelegateCommand OpenTiersFinderCommand =>
        _searchTiersCommand ??= new DelegateCommand(GetFindTiers);

    public DelegateCommand OpenProduitFinderCommand =>
        _searchProduitCommand ??= new DelegateCommand(ClickFindProduit);

    public DelegateCommand BarcodeSearchCommand =>
        _scanCommand ??= new DelegateCommand(() => Scan(null));
}
