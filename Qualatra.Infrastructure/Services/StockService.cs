/*
 * Keeps a single shared decimal total together with an old and a new balance value.
 */
using Qualatra.Core.Entities;
using Qualatra.Infrastructure.Services.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using Qualatra.Core;
using Qualatra.Core.Services;
using Qualatra.Core.Interfaces;
using Qualatra.Core.Extensions;
using Qualatra.Core.Helpers;

namespace Qualatra.Infrastructure.Services
{ 
    public class StockService : DataService, IStockService
    {

        /// <summary>
        /// Supplies the colis flag, the default payment mode id, the vendor id and the stamp rate
        /// and cap that CreateDechargement uses.
        /// </summary>
        private readonly IAppSettings _appSettings;
        public StockService(IDatabaseManager databaseManager, IAppSettings appSettings) : base(databaseManager)
        {
            _appSettings = appSettings;
        }

        /// <summary>
        /// Rebuilds quantities from scratch: it adds the detail quantities of every piece in the
        /// first type group and subtracts those in the second, then writes each net result onto its
        /// product.
        /// </summary>
        public OperationResults CalcStock()
        {
           
            var results = new OperationResults();
            try
            {
                // Pieces of type 5, 8 or 13 increase stock, and pieces of type 6, 7 or 14 decrease
                // it.
                var pieces = GetAll<Piece>().Where(p => p.Type.Id == 5 || p.Type.Id == 8 || p.Type.Id == 13);
                var piecesRec = GetAll<Piece>().Where(p => p.Type.Id == 6 || p.Type.Id == 7 || p.Type.Id == 14);
                var produitQte = new Dictionary<int, double>();

                pieces.ForEach(p =>
                {
                    // An unapproved charge/discharge piece counts toward neither side, so pending
                    // pieces from CreateDechargement are ignored.
                    if (p.IsChrgDechrg && !p.IsApproved)
                    {
                        return;
                    }
                    p.Details.ForEach(d =>
                    {
                        // Totals are summed per ProduitId across all pieces: for example, details
                        // of 10 and 5 for product 3 give 15.
                        if (produitQte.ContainsKey(d.ProduitId))
                            produitQte[d.ProduitId] += d.Qte;
                        else
                            produitQte.Add(d.ProduitId, d.Qte);
                    });
                });
                piecesRec.ForEach(p =>
                {
                    if (p.IsChrgDechrg && !p.IsApproved)
                    {
                        return;
                    }
                    p.Details.ForEach(d =>
                    {
                        // A product that appears only on the decreasing side starts negative: a
                        // single detail of 4 gives -4.
                        if (produitQte.ContainsKey(d.ProduitId))
                            produitQte[d.ProduitId] -= d.Qte;
                        else
                            produitQte.Add(d.ProduitId, -1.0 * d.Qte);
                    });
                });

                // Only products that appear in at least one counted detail are updated; every
                // other product keeps its stored Qte.
                GetAll<Produit>().ForEach(p =>
                {
                    double qte;
                    if (produitQte.TryGetValue(p.Id, out qte))
                    {
                        p.Qte = qte;
                        Update(p);
                    }
                });



            }
            catch (Exception e)
            {
                results.Success = false;
                results.AddMessage(e.Message);
                // Checkpoint is called on the failure path as well as after success.
                Checkpoint();
                return results;
            }
            Checkpoint();
            results.AddMessage(Constants.CalcStockSucces);
            results.Success = true;
            return results; ;
        }

        /// <summary>
        /// Adds each value to the matching product's Qte, so negative values lower stock; keys with
        /// no matching product are skipped without any message.
        /// </summary>
        public OperationResults UpdateStock(IDictionary<int, double> dico)
        {
            var results = new OperationResults();
            try
            {
                dico.ForEach(p =>
                {
                    var produit = GetById<Produit>(p.Key);
                    if (produit != null)
                    {
                        produit.Qte += p.Value;
                        Update(produit);
                    }
                });
              
                results.Success = true;
                results.AddMessage(Constants.StockUpdate);
                return results;
            }
            catch (Exception ex)
            {
                results.Success = false;
                results.AddMessage(ex.Message);
                return results;
            }
        }

        /// <summary>
        /// Creates a discharge piece for the given tiers and returns the id that Add produced in
        /// Data, or 0 when nothing was created.
        /// </summary>
        public OperationResultsWithData CreateDechargement( int tiersId)
        {
            var results = new OperationResultsWithData();
            var useQteColisIfGereParColis = _appSettings.UseQteColisIfProduitGereParColis;
            var dico = new Dictionary<int, double>();

            try
            {
                // Only products with positive stock are included, so each detail quantity is
                // greater than zero.
                var produits = Get<Produit>(p=>p.Qte>0);
                produits.ForEach(p => dico.Add(p.Id, p.Qte));
               
                // With no positive stock there is nothing to discharge, so no piece is created.
                if (!dico.Any())
                {
                    results.Success = false;
                    results.AddMessage(Constants.NoDispoRemians);
                    results.Data = 0;
                    return results;
                }


                // The piece is created with IsApproved false, so CalcStock skips it; once it is
                // approved, its type 14 subtracts these quantities from stock.
                var piece = new Piece
                {
                    IsChrgDechrg = true,

                    Type = GetById<PieceType>(14),
                    IsSynchronized = false,
                    IsSent = false,
                    Date = DateTime.Today,
                    IsLivree = false,
                    PieceOrigKey = 0,
                   
                    Tiers = GetById<Tiers>(tiersId),
                   
                    ModePaiement = GetById<Mode>(_appSettings.DefaultModeId),
                    IsApproved = false,
                    VendeurId = _appSettings.VendeurId,
                    Details = new List<PieceDetail>()
                };


                dico.ForEach(d =>
                {
                  
                    var produit = GetById<Produit>(d.Key);
                    if (produit == null)
                        return;

                    var pieceDetail = new PieceDetail()
                    {


                        ProduitId = produit.Id,
                        ProduitCode = produit.Code,
                        ProduitRef = produit.Reference,
                        ProduitCb = produit.CodeBarre,
                        ProduitDesign = produit.Designation,
                        ProduitOrigId = produit.OriginId,
                        ProduitEmplKey = produit.EmplKey,
                        ProduitTaxeId = produit.TaxeId,
                        ProduitPrixVente1 = produit.PrixVente1,
                        ProduitPrixVente2 = produit.PrixVente2,
                        ProduitPrixVente3 = produit.PrixVente3,
                        ProduitPrixVente4 = produit.PrixVente4,
                        ProduitPrixVente5 = produit.PrixVente5,
                        Taxe = GetById<Taxe>(produit.TaxeId),
                        PuHt = produit.Pmp,
                        ProdFullPathPhoto = produit.FullPathPhoto
                    };
                    // Among the colisages linked to the product's OriginId, the one marked
                    // IsDefault is used; if none is marked, quantities are kept in units.
                    var colisage = Get<Colisage>(c => c.ProduitOriginId == produit.OriginId).ToList().FirstOrDefault(t => t.IsDefault);
                    if (colisage != null && useQteColisIfGereParColis)
                    {
                        pieceDetail.Colisage = colisage;
                        // The quantity is expressed in packages: 24 units with a factor of 6 gives
                        // a QteColis of 4, while Qte stays 24.
                        pieceDetail.QteColis = (d.Value / colisage.Facteur);
                        pieceDetail.Qte = d.Value;
                    }
                    else
                    {
                        pieceDetail.QteColis = d.Value;
                        pieceDetail.Qte = d.Value;
                    }
                   
                    // Calc runs only after the quantities and the unit price have been set on the
                    // detail.
                    pieceDetail.Calc(false);

                    piece.Details.Add(pieceDetail);
                });

                // The stamp rate and its cap are applied before CalcTotals is called.
                piece.SetTauxTimbre(_appSettings.TauxTimbre);
                piece.SetMaxTauxTimbre(_appSettings.MaxValueTimbre);


                piece.CalcTotals(); 
                // These are assigned after CalcTotals, so they stay zero whatever that call
                // computes.
                piece.Versement = 0;
                piece.Reste = 0;

                results.Data = Add(piece);
                // Add's result is read as the new id, and a value of zero or less is treated as a
                // failed insert.
                if ((int)results.Data <= 0)
                {
                    results.Success = false;
                    results.AddMessage(Constants.PbAddPiece);
                    results.Data = 0;
                    return results;
                }
               
            }
            catch (Exception ex)
            {
                results.Success = false;
                results.AddMessage(ex.Message);
                results.Data = 0;
                return results;
            }
            return results;
        }

       
    }
}
