/*
 * Applies price promotions to document lines. Init loads every promotion from the data service
 * once and parses its formula text into cached simple or tiered (barem) rules, keyed by promotion
 * id. ApplyPromo takes the product's price for the line's tariff index and reloads the promotion
 * to check that it is enabled, allowed for that tariff, inside its date window and has EnabledPce
 * set. It then applies the cached rule to set the line's PuHtInit. Until Init has run with a
 * non-null data service, ApplyPromo does nothing.
 */
using Qualatra.Core.Entities;
using Qualatra.Core.Entities.Extra;
using Qualatra.Core.Services.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Qualatra.Core.Helpers
{
    public static class PromoHlpr
    {
        /// <summary>
        /// Formula text may name these by name or by number. PoTaux adjusts the price by a
        /// percentage, PoMultiplication and PoDivision scale it by the amount, and Ajout adds the
        /// amount to it.
        /// </summary>
        public enum PromotionOps
        {
            PoTaux = 1,
            PoMultiplication = 2,
            Ajout = 3,
            PoDivision = 4
        }

        /// <summary>
        /// A promotion of PromoType 0 with one operation and amount parsed from its formula. If the
        /// op fails to parse it stays 0, which matches no case and leaves the price untouched.
        /// </summary>
        public class SimplePromotion : Promotion
        {
            private PromotionOps _promotionOps;

            private double _amount;

            public PromotionOps PromotionOps
            {
                get => _promotionOps;
                set => _promotionOps = value;
            }

            public double Amount
            {
                get => _amount;
                set => _amount = value;
            }
        }

        /// <summary>
        /// One tier of a barem promotion: the quantity range it covers and the operation applied
        /// when a line's quantity falls inside it.
        /// </summary>
        public class BaremPromoInfos
        {
            private PromotionOps _promotionOps;

            private double _qteMin;

            private double _qteMax;

            private double _amount;

            public PromotionOps PromotionOps
            {
                get => _promotionOps;
                set => _promotionOps = value;
            }

            public double QteMin
            {
                get => _qteMin;
                set => _qteMin = value;
            }

            public double QteMax
            {
                get => _qteMax;
                set => _qteMax = value;
            }

            public double Amount
            {
                get => _amount;
                set => _amount = value;
            }
        }

        /// <summary>
        /// A promotion of PromoType 1 whose tiers are checked in formula order; the first matching
        /// tier wins.
        /// </summary>
        public class BaremPromotion : Promotion
        {
            private List<BaremPromoInfos> _promoInfoses;

            public List<BaremPromoInfos> PromoInfosList
            {
                get => _promoInfoses;
                set => _promoInfoses = value;
            }
        }

        /// <summary>
        /// Shared static caches filled by Init and read by ApplyPromo. They are cleared and
        /// refilled on each Init.
        /// </summary>
        private static readonly Dictionary<int, SimplePromotion> Simples = new Dictionary<int, SimplePromotion>();

        private static readonly Dictionary<int, BaremPromotion> Barems = new Dictionary<int, BaremPromotion>();

        /// <summary>
        /// Set by Init; while it is null, ApplyPromo returns at once.
        /// </summary>
        private static IDataService _dataService;

        static PromoHlpr()
        {
        }

        /// <summary>
        /// Sets detail.PuHtInit from the product's price for the line's TarifIdx after applying the
        /// line's promotion. It changes nothing when there is no data service, PromoId is 0 or
        /// less, usePromo is false, the product is missing or IsValid fails.
        /// </summary>
        public static void ApplyPromo(PieceDetail detail, bool usePromo)
        {
            IDataService dataService = _dataService;
            if (dataService == null)
            {
                return;
            }

            int promoId = detail.PromoId;
            if (promoId <= 0)
            {
                return;
            }

            if (!usePromo)
            {
                return;
            }

            Produit produit = _dataService.GetById<Produit>(detail.ProduitId);
            if (produit == null)
            {
                return;
            }

            // A tariff index outside 1 to 5 leaves the price at 0, but MatchingTarif then makes
            // IsValid reject it before the price is used.
            decimal price = 0;
            switch (detail.TarifIdx)
            {
                case 1:
                    price = produit.PrixVente1;
                    break;
                case 2:
                    price = produit.PrixVente2;
                    break;
                case 3:
                    price = produit.PrixVente3;
                    break;
                case 4:
                    price = produit.PrixVente4;
                    break;
                case 5:
                    price = produit.PrixVente5;
                    break;
            }

            PriceResult priceResult = new PriceResult
            {
                TarifIdx = detail.TarifIdx,
                Price = price
            };
            // The promotion is read fresh for the validity checks, while the operation comes from
            // the cache built by Init, so formula changes in storage only apply after Init runs
            // again.
            Promotion promotion = _dataService.GetById<Promotion>(detail.PromoId);
            if (!IsValid(promotion, priceResult))
            {
                return;
            }

            // A promotion absent from its cache, for example because its formula had the wrong
            // number of parts, leaves the line unchanged.
            switch (promotion.PromoType)
            {
                case 0:
                    if (Simples.TryGetValue(detail.PromoId, out SimplePromotion promoInfos))
                    {
                        ApplySimpleOps(detail, promoInfos.PromotionOps, promoInfos.Amount, priceResult);
                    }

                    return;
                case 1:
                    if (Barems.TryGetValue(detail.PromoId, out BaremPromotion bareminfos))
                    {
                        ApplyBaremeOps(detail, bareminfos, priceResult);
                    }

                    return;
                default:
                    return;
            }
        }

        /// <summary>
        /// Every condition must hold; the order only decides which check fails first.
        /// </summary>
        private static bool IsValid(Promotion promotion, PriceResult priceResult)
        {
            if (promotion == null)
            {
                return false;
            }

            if (!promotion.Enabled)
            {
                return false;
            }

            if (!MatchingTarif(promotion, priceResult.TarifIdx))
            {
                return false;
            }

            if (!WithInRange(promotion))
            {
                return false;
            }

            if (!promotion.EnabledPce)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The start date is inclusive and the end date exclusive: with DateFin equal to now the
        /// span is zero ticks, so the promotion is already out of range. A null date leaves that
        /// side open. Dates are compared with local time.
        /// </summary>
        private static bool WithInRange(Promotion promotion)
        {
            DateTime now = DateTime.Now;
            DateTime? dateDebut = promotion.DateDebut;
            if (dateDebut.HasValue)
            {
                TimeSpan? timeSpan = now - promotion.DateDebut;
                if (timeSpan?.Ticks < 0)
                {
                    return false;
                }
            }

            DateTime? dateFin = promotion.DateFin;
            if (dateFin.HasValue)
            {
                TimeSpan? timeSpan = promotion.DateFin - now;
                if (timeSpan?.Ticks <= 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Maps tariff indexes 1 to 5 to their EnabledTarif flags; any other index never matches.
        /// </summary>
        private static bool MatchingTarif(Promotion promotion, int tarifIdx)
        {
            switch (tarifIdx)
            {
                case 1:
                    return promotion.EnabledTarif1;
                case 2:
                    return promotion.EnabledTarif2;
                case 3:
                    return promotion.EnabledTarif3;
                case 4:
                    return promotion.EnabledTarif4;
                case 5:
                    return promotion.EnabledTarif5;
                default:
                    return false;
            }
        }

        /// <summary>
        /// An operation value outside the named members leaves PuHtInit as it was.
        /// </summary>
        private static void ApplySimpleOps(PieceDetail detail, PromotionOps promotionOps, double amount, PriceResult priceResult)
        {
            if (detail == null)
            {
                return;
            }

            switch (promotionOps)
            {
                case PromotionOps.PoTaux:
                    detail.PuHtInit = PoMultTaux(priceResult.Price, amount);
                    break;
                case PromotionOps.PoMultiplication:
                    detail.PuHtInit = PoMult(priceResult.Price, amount);
                    break;
                case PromotionOps.PoDivision:
                    detail.PuHtInit = PoDiv(priceResult.Price, amount);
                    break;
                case PromotionOps.Ajout:
                    detail.PuHtInit = PoAdd(priceResult.Price, amount);
                    break;
            }
        }

        private static void ApplyBaremeOps(PieceDetail detail, BaremPromotion promoInfos2, PriceResult priceResult)
        {
            PieceDetail det = detail;
            if (det == null)
            {
                return;
            }

            // Picks the first tier whose range holds the line quantity. With tiers 1||9 then 5||0,
            // quantity 7 takes the first tier even though it also fits the second.
            BaremPromoInfos promoInfos = promoInfos2.PromoInfosList.FirstOrDefault(predicate: (BaremPromoInfos a) => PoQteValid(a.QteMin, a.QteMax, det.Qte));
            if (promoInfos == null)
            {
                // When no tier matches, PuHtInit is reset to the undiscounted price, unlike the
                // simple case, which leaves it unchanged.
                det.PuHtInit = priceResult.Price;
                return;
            }

            switch (promoInfos.PromotionOps)
            {
                case PromotionOps.PoTaux:
                    det.PuHtInit = PoMultTaux(priceResult.Price, promoInfos.Amount);
                    break;
                case PromotionOps.PoMultiplication:
                    det.PuHtInit = PoMult(priceResult.Price, promoInfos.Amount);
                    break;
                case PromotionOps.PoDivision:
                    det.PuHtInit = PoDiv(priceResult.Price, promoInfos.Amount);
                    break;
                case PromotionOps.Ajout:
                    det.PuHtInit = PoAdd(priceResult.Price, promoInfos.Amount);
                    break;
            }
        }

        /// <summary>
        /// Both bounds are inclusive, and an upper bound of 0 or less means no ceiling. QteMin 10
        /// with QteMax 20 accepts 10 to 20; QteMin 10 with QteMax 0 accepts 10 and above. A
        /// negative QteMin disables the lower check.
        /// </summary>
        private static bool PoQteValid(double rangeBegin, double rangeEnd, double val)
        {
            if (rangeBegin >= 0 && val - rangeBegin < 0)
            {
                return false;
            }

            if (rangeEnd > 0 && val - rangeEnd > double.Epsilon)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The amount is a percentage change. Amount -10 gives factor 0.9, so a price of 20 becomes
        /// 18; amount 15 turns 20 into 23.
        /// </summary>
        private static decimal PoMultTaux(decimal price, double amount)
        {
            return MultApplied((100.0 + amount) / 100.0, price);
        }

        private static decimal PoMult(decimal price, double amount)
        {
            return MultApplied(amount, price);
        }

        private static decimal PoDiv(decimal price, double amount)
        {
            // The swapped argument order selects the PoDiv(double, decimal) overload below, which
            // divides the price by the amount.
            return PoDiv(amount, price);
        }

        private static decimal PoAdd(decimal price, double amount)
        {
            // The swapped argument order selects the PoAdd(double, decimal) overload below.
            return PoAdd(amount, price);
        }

        /// <summary>
        /// A zero divisor returns 0 instead of throwing. new decimal(0, 0, 0, false, 1) is zero
        /// with a scale of one decimal place.
        /// </summary>
        private static decimal PoDiv(double d, decimal res)
        {
            if (Math.Abs(d) > double.Epsilon)
            {
                return res / (decimal)d;
            }

            return new decimal(0, 0, 0, isNegative: false, 1);
        }

        /// <summary>
        /// Adds a possibly negative amount and floors the result at zero: price 5 with amount -8
        /// gives 0. A zero amount returns the price unchanged.
        /// </summary>
        private static decimal PoAdd(double d, decimal res)
        {
            if (Math.Abs(d) > double.Epsilon)
            {
                if (res + (decimal)d < new decimal(0, 0, 0, isNegative: false, 1))
                {
                    return new decimal(0, 0, 0, isNegative: false, 1);
                }

                return res + (decimal)d;
            }
            return res;
        }

        /// <summary>
        /// Multiplies in double and converts back to decimal, so the result carries double
        /// rounding. A zero factor returns 0.
        /// </summary>
        private static decimal MultApplied(double d, decimal res)
        {
            if (Math.Abs(d) > double.Epsilon)
            {
                return (decimal)(d * (double)res);
            }

            return new decimal(0, 0, 0, isNegative: false, 1);
        }

        /// <summary>
        /// Must run before ApplyPromo and replaces both caches with a fresh load. Passing null
        /// leaves the caches as they were but makes ApplyPromo do nothing.
        /// </summary>
        public static void Init(IDataService dataService)
        {
            _dataService = dataService;
            if (_dataService == null)
            {
                return;
            }

            Simples.Clear();
            Barems.Clear();
            foreach (Promotion item in dataService.GetAll<Promotion>())
            {
                // PromoType 0 formulas have the form Op::amount, for example PoTaux::-10. The
                // promotion fields are copied so that the cache holds them alongside the parsed
                // values.
                if (item.PromoType == 0)
                {
                    SimplePromotion simplePromoInfoses = new SimplePromotion
                    {
                        Id = item.Id,
                        Label = item.Label,
                        Description = item.Description,
                        Enabled = item.Enabled,
                        DateDebut = item.DateDebut,
                        DateFin = item.DateFin,
                        Formule = item.Formule,
                        EnabledTarif1 = item.EnabledTarif1,
                        EnabledTarif2 = item.EnabledTarif2,
                        EnabledTarif3 = item.EnabledTarif3,
                        EnabledTarif4 = item.EnabledTarif4,
                        EnabledTarif5 = item.EnabledTarif5,
                        EnabledPce = item.EnabledPce,
                        EnabledCmpt = item.EnabledCmpt,
                        PromoType = item.PromoType
                    };
                    string[] formule = simplePromoInfoses.Formule.Split(new string[1] { "::" }, StringSplitOptions.RemoveEmptyEntries);
                    // Only a two-part formula is cached. An op or amount that fails to parse keeps
                    // its default 0, and numbers are parsed with the current culture. Add throws
                    // if two promotions share an Id.
                    if (formule.Length == 2)
                    {
                        if (Enum.TryParse(formule[0], out PromotionOps op))
                        {
                            simplePromoInfoses.PromotionOps = op;
                        }

                        if (double.TryParse(formule[1], out double val))
                        {
                            simplePromoInfoses.Amount = val;
                        }

                        Simples.Add(simplePromoInfoses.Id, simplePromoInfoses);
                    }
                }
                else
                {
                    // Promotions of types other than 0 and 1 are never cached, so they never
                    // apply.
                    if (item.PromoType != 1)
                    {
                        continue;
                    }

                    BaremPromotion baremPromotion = new BaremPromotion
                    {
                        Id = item.Id,
                        Label = item.Label,
                        Description = item.Description,
                        Enabled = item.Enabled,
                        DateDebut = item.DateDebut,
                        DateFin = item.DateFin,
                        Formule = item.Formule,
                        EnabledTarif1 = item.EnabledTarif1,
                        EnabledTarif2 = item.EnabledTarif2,
                        EnabledTarif3 = item.EnabledTarif3,
                        EnabledTarif4 = item.EnabledTarif4,
                        EnabledTarif5 = item.EnabledTarif5,
                        EnabledPce = item.EnabledPce,
                        EnabledCmpt = item.EnabledCmpt,
                        PromoType = item.PromoType,
                        PromoInfosList = new List<BaremPromoInfos>()
                    };
                    // Barem formulas list tiers separated by ';', each written
                    // min||max::Op::amount, for example 0||9::PoTaux::0;10||0::PoTaux::-5.
                    string[] array = baremPromotion.Formule.Split(new string[1] { ";" }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string ins in array)
                    {
                        BaremPromoInfos baremPromoInfos = new BaremPromoInfos();
                        string[] bareminfos = ins.Split(new string[1] { "::" }, StringSplitOptions.RemoveEmptyEntries);
                        // Tiers that do not have exactly three parts are skipped.
                        if (bareminfos.Length != 3)
                        {
                            continue;
                        }

                        if (double.TryParse(bareminfos[2], out double val))
                        {
                            baremPromoInfos.Amount = val;
                        }

                        if (Enum.TryParse(bareminfos[1], out PromotionOps op))
                        {
                            baremPromoInfos.PromotionOps = op;
                        }

                        string[] split = bareminfos[0].Split(new string[1] { "||" }, StringSplitOptions.RemoveEmptyEntries);
                        // A tier is kept only when its range has two non-empty parts. A bound that
                        // fails to parse stays 0, which for QteMax means no ceiling.
                        if (split.Length == 2)
                        {
                            if (double.TryParse(split[0], out double rangeBegin))
                            {
                                baremPromoInfos.QteMin = rangeBegin;
                            }

                            if (double.TryParse(split[1], out double rangeEnd))
                            {
                                baremPromoInfos.QteMax = rangeEnd;
                            }

                            baremPromotion.PromoInfosList.Add(baremPromoInfos);
                        }
                    }

                    // The promotion is cached even when no tier parsed, and ApplyPromo then always
                    // resets the price to its base value.
                    Barems.Add(item.Id, baremPromotion);
                }
            }
        }
    }
}
