/*
 * Tests the arithmetic of documents and their lines. PieceDetail.Calc, SetPuTtc and SetQteColis
 * derive unit prices, package counts and the HT/TVA/TTC subtotals from the fields that are set.
 * Piece.CalcTotals sums the line subtotals and applies the document discount and the stamp duty.
 * ExtraCalc derives the rest and the old balance from the tiers. Every test builds plain entities
 * with no storage behind them.
 */
using System;
using System.Collections.Generic;
using Qualatra.Core.Entities;
using Xunit;

namespace Qualatra.Tests.Core
{
    public class PieceDetailTests
    {
        /// <summary>
        /// First row: PuHt is 50 less 10 %, which is 45. HT is 25 × 45 = 1125, TVA is 19 % of that,
        /// 213.75, and TTC is 1338.75. PuTtc is 45 × 1.19 = 53.55, and 25 ÷ 12 = 2.0833 packages
        /// comes back as 2.08. Without a colisage QteColis equals Qte, and a zero quantity still
        /// gets a PuTtc.
        /// </summary>
        [Theory]
        // qte, puHtInit, rist %, tax rate, colis factor (0: none) -> qteColis, HT, TVA, TTC, PuTtc
        [InlineData(25, 50, 10, 19, 12, 2.08, 1125, 213.75, 1338.75, 53.55)]
        [InlineData(3, 10, 0, 0, 0, 3, 30, 0, 30, 10)]
        [InlineData(0, 10, 0, 19, 0, 0, 0, 0, 0, 11.9)]
        public void CalcWorksTheLineOutFromItsQuantity(double qte, double pu, double rist, double taux, double facteur,
            double qteColis, double ht, double tva, double ttc, double puTtc)
        {
            var d = new PieceDetail
            {
                Qte = qte, PuHtInit = (decimal)pu, RistPourcent = rist, Taxe = new Taxe { Taux = (decimal)taux },
                Colisage = facteur > 0 ? new Colisage { Facteur = facteur } : null
            };
            d.Calc(false);
            Assert.Equal(qteColis, d.QteColis);
            Assert.Equal((decimal)pu * (1 - (decimal)rist / 100), d.PuHt);
            Assert.Equal(((decimal)ht, (decimal)tva, (decimal)ttc, (decimal)puTtc), (d.SousTotalHt, d.SousTotalTva, d.SousTotalTtc, d.PuTtc));
        }

        [Fact]
        public void SetPuTtcTakesTheTaxBackOut()
        {
            // A TTC price of 119 at 19 % gives a PuHt of 100, so two units make 238 TTC, 200 HT
            // and 38 TVA.
            var d = new PieceDetail { Qte = 2, PuTtc = 119m, Taxe = new Taxe { Taux = 19m } };
            d.SetPuTtc();
            Assert.Equal((238m, 200m, 38m, 100m), (d.SousTotalTtc, d.SousTotalHt, d.SousTotalTva, d.PuHt));
        }

        [Fact]
        public void SetQteColisDerivesQteAndRefusesAZeroFactor()
        {
            var d = new PieceDetail { QteColis = 3, PuHtInit = 10m, Colisage = new Colisage { Facteur = 12 }, Taxe = new Taxe() };
            // Three packages of 12 give a Qte of 36, which at 10 each makes 360 HT.
            d.SetQteColis(false);
            Assert.Equal((36d, 360m), (d.Qte, d.SousTotalHt));
            d.Colisage.Facteur = 0;
            Assert.Throws<Exception>(() => d.SetQteColis(false));
            // The Calculating flag is back to false even after the throw, so a failed derivation
            // does not block later ones.
            Assert.False(d.Calculating);
        }

        [Fact]
        public void ALineWithoutTaxIsNotComputed()
        {
            // With no Taxe the line is left uncomputed and its subtotals stay at 0.
            var d = new PieceDetail { Qte = 2, PuHtInit = 10m };
            d.Calc(false);
            Assert.Equal(0m, d.SousTotalHt);
        }
    }

    public class PieceTests
    {
        /// <summary>
        /// Builds a document from ready-made line subtotals, with TTC = HT + TVA. Its payment
        /// mode's CalcTimbre flag turns the stamp duty on or off.
        /// </summary>
        static Piece Doc(bool timbre, params (decimal ht, decimal tva)[] lines)
        {
            var details = new List<PieceDetail>();
            foreach (var (ht, tva) in lines)
                details.Add(new PieceDetail { SousTotalHt = ht, SousTotalTva = tva, SousTotalTtc = ht + tva });
            return new Piece { Details = details, ModePaiement = new Mode { CalcTimbre = timbre } };
        }

        [Fact]
        public void CalcTotalsDiscountsBaseTaxAndTotal()
        {
            // 1000 HT less 10 % gives 900 HT and a discount of 100. The 190 TVA is discounted too,
            // to 171. TTC is 900 + 171 = 1071 and the TTC discount is 100 + 19 = 119. There is no
            // stamp because CalcTimbre is off.
            var p = Doc(false, (600m, 114m), (400m, 76m));
            p.RistPourcent = 10;
            p.CalcTotals();
            Assert.Equal((1000m, 900m, 100m, 190m, 171m), (p.TotalHtInit, p.TotalHt, p.Rist, p.TotalTvaInit, p.TotalTva));
            Assert.Equal((1071m, 119m, 0m, 1071m), (p.TotalTtc, p.RistTtc, p.Timbre, p.Net));
        }

        [Theory]
        [InlineData(1, 1000, true, 120)]
        [InlineData(1, 100, true, 100)]
        [InlineData(0.0104, 1000, true, 1)]
        [InlineData(1, 1000, false, 0)]
        public void StampDutyIsARateOfTheTotalCappedAndRounded(double rate, double cap, bool calcTimbre, double timbre)
        {
            // On a 12000 total, a rate of 1 gives 120 under a cap of 1000, and a cap of 100 holds
            // it to 100. A rate of 0.0104 gives 1.248, which is kept as 1. With CalcTimbre off the
            // stamp is 0. Net is the total plus the stamp.
            var p = Doc(calcTimbre, (12000m, 0m));
            p.SetTauxTimbre((decimal)rate);
            p.SetMaxTauxTimbre((decimal)cap);
            p.CalcTotals();
            Assert.Equal(((decimal)timbre, 12000m + (decimal)timbre), (p.Timbre, p.Net));
        }

        [Fact]
        public void CalcTotalsNeedsAPaymentModeExceptForLoadings()
        {
            var p = Doc(true, (100m, 19m));
            p.ModePaiement = null;
            Assert.Throws<ArgumentNullException>(() => p.CalcTotals());
            // A loading or unloading piece skips the payment-mode check, and its Net is its
            // TotalTtc.
            var loading = new Piece { IsChrgDechrg = true, TotalTtc = 50m };
            loading.CalcTotals();
            Assert.Equal(50m, loading.Net);
        }

        [Theory]
        [InlineData(1, 430)]
        [InlineData(2, 570)]
        public void ExtraCalcTakesTheOldBalanceBackFromTheTiers(int tiersType, double ancienSolde)
        {
            // Reste is 100 − 30 = 70, and NouveauSolde is the tiers balance of 500. The old
            // balance takes the 70 back out: 430 for tiers type 1 and 570 for type 2.
            var p = new Piece { Net = 100m, Versement = 30m, Type = new PieceType { IsCalcSoldeTiers = true }, Tiers = new Tiers { Type = tiersType, Solde = 500m } };
            p.ExtraCalc();
            Assert.Equal((70m, (decimal)ancienSolde, 500m), (p.Reste, p.AncienSolde, p.NouveauSolde));
        }
    }
}
