/*
 * Handles documents called pieces, each with detail lines of product and quantity. It loads pieces
 * with their related entities, picks a product price from the piece type and the tiers' tariff,
 * counts and pages pieces, and reads the last price history for a tiers and product pair.
 * DeletePiece first calls CheckAvailability, then builds per-product quantities with
 * GetKeysValues, deletes the piece, and only then passes those quantities to the stock service and
 * recomputes the tiers' situation. Approve builds its own quantities with AddQuantity, updates
 * stock, and then marks the piece approved through ApprovePiece.
 */
using AutoMapper;
using System;
using System.Collections.Generic;
using System.Linq;
using Qualatra.Core;
using Qualatra.Core.Entities;
using Qualatra.Core.Entities.Extra;
using Qualatra.Core.Helpers;
using Qualatra.Core.Interfaces;
using Qualatra.Core.Services;
using Qualatra.Core.Services.Data;
using Qualatra.Core.Extensions;
using System.Linq.Expressions;

namespace Qualatra.Infrastructure.Services.Data
{
    /// <summary>
    /// Database access such as GetById, DeleteById, Update, Get, ItemsCount and Context comes from
    /// the DataService base, built on the database manager passed to the constructor.
    /// </summary>
    public class PieceDataService : DataService, IPieceDataService
    {
        private readonly ISituationService _situationService;
        private readonly IStockService stockService;
        private readonly IMapper _mapper;
        private readonly IAppSettings _appSettings;
        private readonly IUserManagerService userManagerService;

        public PieceDataService(IDatabaseManager databaseManager, ISituationService situationService,
            IStockService stockService, IMapper mapper, IAppSettings appSettings,
            IUserManagerService userManager) : base(databaseManager)
        {
            _situationService = situationService;
            this.stockService = stockService;
            _mapper = mapper;
            _appSettings = appSettings;
            userManagerService = userManager;
        }
        
        public Piece GetPieceWithRelatedEntities(int pieceId)
        {
            // The type, tiers and payment mode are loaded with the piece, so callers can read them
            // without further queries.
            return GetById<Piece>(pieceId, p => p.Type, p => p.Tiers, p => p.ModePaiement);
        }

        public PriceResult GetPrice(Tiers tiers, int pieceTypeId, int produitId)
        {
            var type = GetById<PieceType>(pieceTypeId);
            Utils.ThrowIfNull(type, "PieceType cannot be null in order to determine the price.");
            var produit = GetById<Produit>(produitId);
            Utils.ThrowIfNull(produit, "Produit cannot be null in order to determine the price.");

            // A piece type that uses cost pricing ignores the tiers' tariff. It returns TarifIdx
            // 0, which is also the index returned for an unknown tariff.
            if (type.UsePmp)
            {
                // A PriceToLoad setting of exactly 1 selects Dpa. Any other value, including 0,
                // selects Pmp.
                if (_appSettings.PriceToLoad != 1)
                    return new PriceResult { TarifIdx = 0, Price = produit.Pmp };
                else
                    return new PriceResult { TarifIdx = 0, Price = produit.Dpa };
            }

            // With no tiers, the price falls back to tariff 1.
            if (tiers == null)
                return new PriceResult { TarifIdx = 1, Price = produit.PrixVente1 };

            // TarifId 1 to 5 maps to the sale price with the same number, so TarifId 3 gives
            // TarifIdx 3 and PrixVente3. Any other id gives index 0 and a price of 0.
            switch (tiers.TarifId)
            {
                case 1:
                    return new PriceResult { TarifIdx = 1, Price = produit.PrixVente1 };
                case 2:
                    return new PriceResult { TarifIdx = 2, Price = produit.PrixVente2 };
                case 3:
                    return new PriceResult { TarifIdx = 3, Price = produit.PrixVente3 };
                case 4:
                    return new PriceResult { TarifIdx = 4, Price = produit.PrixVente4 };
                case 5:
                    return new PriceResult { TarifIdx = 5, Price = produit.PrixVente5 };
                default:
                    return new PriceResult { TarifIdx = 0, Price = 0.0m };
            }
        }

        public void DeletePiece(IEnumerable<int> pieceIds)
        {
            // Ids of zero or less are skipped. The result of each single deletion is not
            // collected, so the caller gets nothing back.
            pieceIds.ForEach(pId => 
            {
                if (pId > 0)
                    DeletePiece(pId);
            });
        }

        public OperationResultsWithData DeletePiece(int id)
        {
            var result = new OperationResultsWithData();

            // Ids below 1 are rejected before any database read.
            if (id < 1)
            {
                result.Success = false;
                result.AddMessage(Constants.DataMustBeGtZero);
                return result;
            }

            // Tiers and type are loaded with the piece. The tiers id is still needed after the
            // piece is deleted, and the type flags decide stock and balance handling.
            var piece = GetById<Piece>(id, p => p.Tiers, p => p.Type);
            if (piece == null)
            {
                result.Success = false;
                result.AddMessage(Constants.DataCannotBeNull);
                return result;
            }

            if (piece.IsSent)
            {
                // A piece already sent can be deleted only with this permission. Without it the
                // method returns early, with a message and without deleting.
                if (!userManagerService.CanAccess(Constants.PermAllowRemoveSynchEnttzFromQualatra, true))
                {
                    result.AddMessage(Constants.CannotRemoveSychedEnttz);
                    return result;
                }
            }

            bool toSituation = piece.Type.IsCalcSoldeTiers;

            // For a charge or discharge piece, the settings and the IsStock flag are replaced by
            // the approval state. An approved one is checked and reversed, and an unapproved one
            // never is.
            bool controlStock = _appSettings.IsStockManagementEnabled && piece.Type.IsStock;
            if (piece.IsChrgDechrg)
                controlStock = piece.IsApproved;

            if (controlStock)
            {
                // A failed availability check is returned as is, together with its list of short
                // products, and nothing is deleted.
                var verifQte = CheckAvailability(id);
                if (!verifQte.Success)
                    return verifQte;
            }

            IDictionary<int, double> keyValues = null;

            if (controlStock)
                keyValues = GetKeysValues(piece);

            // Stock is changed only after the delete succeeds. If the stock update fails
            // afterwards, the piece stays deleted and the failure is still returned.
            bool success = DeleteById<Piece>(id);

            if (!success)
            {
                result.Success = false;
                result.AddMessage(Constants.PbWhenDeletePiece);
                return result;
            }

            if (controlStock && keyValues != null && keyValues.Any())
            {
                var updateStkRes = stockService.UpdateStock(keyValues);
                if (!updateStkRes.Success)
                {
                    result.Success = false;
                    result.AddMessage(updateStkRes.GetAllMessagesFormatted());
                    return result;
                }
            }

            // The balance is recomputed only for types flagged for it and only when the piece had
            // a tiers.
            if (toSituation && piece.Tiers != null)
                _situationService.SituationCalc(piece.Tiers.Id);

            return result;
        }

        /// <summary>
        /// Quantities are signed opposite to Approve for an entree piece. For an entree with lines
        /// of product 7 for quantities 3 and 2, the result is {7: -5}. A type flagged both entree
        /// and sortie adds both signs, which nets each product to 0. Lines without a positive
        /// product id are skipped.
        /// </summary>
        private Dictionary<int, double> GetKeysValues(Piece piece)
        {
            var dict = new Dictionary<int, double>();
            if (piece == null)
                return dict;

            piece.Details.ForEach(pd =>
            {
                if (pd.ProduitId <= 0)
                    return;

                if (piece.Type.IsEntree)
                    AddQuantity(dict, pd.ProduitId, -1 * pd.Qte);

                if (piece.Type.IsSortie)
                    AddQuantity(dict, pd.ProduitId, pd.Qte);
            });

            return dict;
        }

        /// <summary>
        /// Repeated products are summed into one entry instead of throwing on a duplicate key.
        /// </summary>
        private static void AddQuantity(Dictionary<int, double> dict, int produitId, double qte)
        {
            if (dict.ContainsKey(produitId))
                dict[produitId] = dict[produitId] + qte;
            else
                dict.Add(produitId, qte);
        }

        public int GetCount(Expression<Func<Piece, bool>> predicate = null)
        {
            // A null predicate counts every piece.
            if (predicate == null)
                return ItemsCount<Piece>();

            return ItemsCount(predicate);
        }

        public OperationResults Approve(int pieceId, bool verifStock)
        {
            var results = new OperationResults();
            Dictionary<int, double> pieceDetails = new Dictionary<int, double>();

            try
            {
                var piece = GetById<Piece>(pieceId, p => p.Type);

                if (piece == null)
                {
                    results.Success = false;
                    results.AddMessage(Constants.DataCannotBeNull);
                    return results;
                }

                // With verifStock false the piece is approved without any stock change.
                if (!verifStock)
                    return ApprovePiece(piece);
                
                // Entree pieces add each quantity and all other types subtract it, so product 7
                // with quantity 4 becomes +4 or -4. Lines are not filtered by product id here.
                if (piece.Type.IsEntree)
                    piece.Details.ForEach(pd => AddQuantity(pieceDetails, pd.ProduitId, pd.Qte));
                else
                    piece.Details.ForEach(pd => AddQuantity(pieceDetails, pd.ProduitId, -1 * pd.Qte));

                // A failed stock update fails the approval, so the piece is not marked approved
                // without its stock change.
                var stockUpdateRes = stockService.UpdateStock(pieceDetails);
                // Stock messages are kept even when the update succeeds.
                if (stockUpdateRes.HasMsg())
                    results.AddMessage(stockUpdateRes.GetAllMessagesFormatted());
                if (!stockUpdateRes.Success)
                {
                    results.Success = false;
                    return results;
                }

                return ApprovePiece(piece);
            }
            catch (Exception ex)
            {
                results.Success = false;
                results.AddMessage(ex.Message);
                return results;
            }
        }

        private OperationResults ApprovePiece(Piece piece)
        {
            var result = new OperationResults();

            // The flag is set on the loaded object before saving, so it stays true in memory even
            // if Update fails.
            piece.IsApproved = true;

            var successUpdate = Update(piece);
            if (!successUpdate)
            {
                result.Success = false;
                result.AddMessage(Constants.PbUpdatePiece);
                return result;
            }

            result.Success = true;
            // The label depends only on IsEntree: charge for entree pieces and discharge for all
            // others.
            string pType = piece.Type.IsEntree ? Constants.ChargementLabel : Constants.DechargementLabel;
            result.AddMessage(pType + " " + Constants.Approved);

            return result;
        }

        public OperationResultsWithData CheckAvailability(int pieceId)
        {
            var results = new OperationResultsWithData();

            try
            {
                var piece = GetById<Piece>(pieceId, p => p.Type);

                if (piece == null)
                {
                    results.Success = false;
                    results.AddMessage(Constants.DataCannotBeNull);
                    return results;
                }

                var produitsInfos = new List<DispoInfos>();
                // Only entree pieces are checked. For any other type the result succeeds with an
                // empty list.
                if (piece.Type.IsEntree)
                    piece.Details.ForEach(pd =>
                    {
                        var produit = GetById<Produit>(pd.ProduitId);
                        // A line is short when it would take stock below zero. With a stock of 4
                        // and a line quantity of 6, it is recorded with a QteDiff of -2, and a
                        // stock of exactly 6 passes.
                        if (produit.Qte - pd.Qte >= 0)
                            return;

                        var dispo = new DispoInfos { QtePiece = pd.Qte, QteDiff = produit.Qte - pd.Qte };
                        // The mapper fills the remaining DispoInfos fields from the product after
                        // the two quantities are set.
                        _mapper.Map(produit, dispo);
                        produitsInfos.Add(dispo);
                    });

                if (produitsInfos.Any())
                {
                    results.Success = false;
                    results.AddMessage(Constants.InsufficientStock);
                }

                // Data holds the short products on failure and an empty list on success.
                results.Data = produitsInfos;
            }
            catch (Exception ex)
            {
                results.Success = false;
                results.AddMessage(ex.Message);
                return results;
            }

            return results;
        }

        public IEnumerable<Piece> GetAllWithIncludeRef(Expression<Func<Piece, bool>> predicate, int skip, int limit)
        {
            // Paging is applied after filtering. Tiers, type and payment mode are loaded for each
            // returned piece.
            return Context.GetCollection<Piece>().Query().Where(predicate)
                .Include(p => p.Tiers).Include(p => p.Type).Include(p => p.ModePaiement)
                .Skip(skip).Limit(limit).ToList();
        }

        public LastInfos GetLastInfos(int tiersKey, int produitKey)
        {
            // Both conditions, on the tiers key and the product key, are passed to Get, and only
            // the first matching history row is used.
            var exprs = new List<Expression<Func<HistoPrice, bool>>>();
            exprs.Add(p => p.TiersKey == tiersKey);
            exprs.Add(p => p.ProduitKey == produitKey);
            var histo = Get<HistoPrice>(exprs).FirstOrDefault();

            // No history for the pair yields null rather than an empty LastInfos.
            if (histo == null)
                return null;

            return new LastInfos
            {
                LastPrice = histo.LastPrice,
                LastQte = histo.LastQte,
                LastDate = histo.LastDate
            };
        }
    }
}
