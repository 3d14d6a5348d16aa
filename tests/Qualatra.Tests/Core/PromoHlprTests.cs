/*
 * PromoHlpr reworks a line's HT unit price from a promotion's formula when PieceDetail.Calc runs
 * with promotions on. PromoHlpr is initialised statically with a faked data service that serves
 * the one promotion and a product whose first tariff price is 100. Every expected price is
 * therefore worked from 100, not from the line's starting 55.
 */
using System;
using System.Linq;
using Qualatra.Core.Entities;
using Qualatra.Core.Helpers;
using Qualatra.Core.Services.Data;
using Xunit;

namespace Qualatra.Tests.Core
{
    public class PromoHlprTests
    {
        static Promotion Promo(int type, string formule, bool enabled = true, bool tarif1 = true, bool pce = true, DateTime? debut = null, DateTime? fin = null)
            => new Promotion { Id = 3, PromoType = type, Formule = formule, Enabled = enabled, EnabledTarif1 = tarif1, EnabledPce = pce, DateDebut = debut, DateFin = fin };

        static PieceDetail Line(Promotion promo, double qte, bool usePromo = true)
        {
            var produit = new Produit { Id = 7, PrixVente1 = 100m };
            // For Produit, GetById returns the product; for anything else it looks the promotion
            // up by id, so a line whose PromoId did not match would get no promotion.
            PromoHlpr.Init(Fake.Of<IDataService>((m, a) => m.Name switch
            {
                "GetAll" => new[] { promo },
                "GetById" => m.GetGenericArguments()[0] == typeof(Produit) ? produit : new[] { promo }.FirstOrDefault(p => p.Id == (int)a[0]),
                _ => throw new NotSupportedException(m.Name)
            }));
            var d = new PieceDetail { ProduitId = 7, PromoId = 3, TarifIdx = 1, Qte = qte, PuHtInit = 55m, Taxe = new Taxe() };
            d.Calc(usePromo);
            return d;
        }

        /// <summary>
        /// Starting from 100: a rate of −10 gives 90, multiplying by 2 gives 200, dividing by 4
        /// gives 25 and dividing by 0 gives 0. Adding 15 gives 115, and adding −150 stops at 0. In
        /// every row the subtotal is that price times Qte.
        /// </summary>
        [Theory]
        [InlineData("PoTaux::-10", 5, 90)]
        [InlineData("PoMultiplication::2", 1, 200)]
        [InlineData("PoDivision::4", 2, 25)]
        [InlineData("PoDivision::0", 1, 0)]
        [InlineData("Ajout::15", 1, 115)]
        [InlineData("Ajout::-150", 1, 0)]
        public void SimplePromotionSetsThePriceTheLineIsTotalledAt(string formule, double qte, double pu)
        {
            var d = Line(Promo(0, formule), qte);
            Assert.Equal(((decimal)pu, (decimal)pu, (decimal)(pu * qte)), (d.PuHtInit, d.PuHt, d.SousTotalHt));
        }

        /// <summary>
        /// The barem formula lists ranges separated by ';', each with its bounds, an operation and
        /// a value. Quantities 5 and 10 fall in the first range and keep 100. Quantity 20 falls in
        /// the second range, whose upper bound of 0 leaves it open, and gets 80.
        /// </summary>
        [Theory]
        [InlineData(5, 100)]
        [InlineData(20, 80)]
        [InlineData(10, 100)]
        public void BaremPromotionPicksTheQuantityRange(double qte, double pu)
            => Assert.Equal((decimal)pu, Line(Promo(1, "0||10::PoMultiplication::1;10||0::PoTaux::-20"), qte).PuHtInit);

        /// <summary>
        /// 20 lies beyond the only range, so the price falls back to the tariff price of 100, not
        /// the line's 55.
        /// </summary>
        [Fact]
        public void BaremWithoutAMatchingRangeGivesTheTarifPrice()
            => Assert.Equal(100m, Line(Promo(1, "0||10::PoTaux::-20"), 20).PuHtInit);

        /// <summary>
        /// Each of the first five rows breaks one condition: the promotion is disabled, not enabled
        /// for tariff 1, not enabled for pieces, starting in two hours, or ended yesterday. The
        /// last row holds a valid promotion, but the line is calculated with promotions off.
        /// </summary>
        public static TheoryData<Promotion, bool> Ignored => new TheoryData<Promotion, bool>
        {
            { Promo(0, "PoTaux::-10", enabled: false), true },
            { Promo(0, "PoTaux::-10", tarif1: false), true },
            { Promo(0, "PoTaux::-10", pce: false), true },
            { Promo(0, "PoTaux::-10", debut: DateTime.Now.AddHours(2)), true },
            { Promo(0, "PoTaux::-10", fin: DateTime.Now.AddDays(-1)), true },
            { Promo(0, "PoTaux::-10"), false },
        };

        [Theory, MemberData(nameof(Ignored))]
        public void PromotionOutsideItsConditionsLeavesThePrice(Promotion promo, bool usePromo)
            => Assert.Equal(55m, Line(promo, 2, usePromo).PuHtInit);

        [Fact]
        public void PromotionInItsPeriodApplies()
            => Assert.Equal(90m, Line(Promo(0, "PoTaux::-10", debut: DateTime.Now.AddDays(-2), fin: DateTime.Now.AddDays(2)), 1).PuHtInit);

        /// <summary>
        /// A period that opened two hours ago and closes in two hours still counts as active.
        /// </summary>
        [Fact]
        public void PromotionAppliesOnItsFirstAndLastDay()
            => Assert.Equal(90m, Line(Promo(0, "PoTaux::-10", debut: DateTime.Now.AddHours(-2), fin: DateTime.Now.AddHours(2)), 1).PuHtInit);
    }
}
