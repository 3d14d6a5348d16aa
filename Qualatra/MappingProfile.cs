/*
 * Builds a single AutoMapper configuration with three kinds of map: JSON-shaped import records to
 * entities, each entity onto its own type, and some entities to DTOs. The JSON maps mostly rename
 * source fields onto entity properties; any member not named falls back to AutoMapper's same-name
 * matching. HistoPrice.LastDate is the only member with a custom conversion; it goes through
 * ParseDate, which reads the text under two cultures in turn.
 */
using System;
using System.Globalization;
using AutoMapper;
using Qualatra.Core.Entities;
using Qualatra.Core.Entities.Dto;
using Qualatra.Core.JsonEntities;

namespace Qualatra
{
    public static class MappingProfile
    {
        /// <summary>
        /// Each call builds a new MapperConfiguration from the same list of maps; nothing is cached
        /// between calls.
        /// </summary>
        public static MapperConfiguration InitializeAutoMapper()
        {
            return new MapperConfiguration(config =>
            {
                // Qte is ignored, so mapping never writes it: a new Produit keeps its default and
                // an existing one keeps its value. The JSON qte goes to QteMagasin instead.
                // MaxDepth(1) stops nested objects of this map from being mapped past the first
                // level.
                config.CreateMap<ProduitJson, Produit>()
                        .ForMember(x => x.Qte, opt => opt.Ignore())
                        .ForMember(x => x.QteMagasin, opt => opt.MapFrom(src => src.qte))
                        .ForMember(x => x.OriginId, opt => opt.MapFrom(src => src.origkey))
                        .ForMember(x => x.Designation, opt => opt.MapFrom(src => src.design))
                        .ForMember(x => x.TaxeId, opt => opt.MapFrom(src => src.tvaOrigKey))
                        .ForMember(x => x.PrixVente1, opt => opt.MapFrom(src => src.pv1))
                        .ForMember(x => x.PrixVente2, opt => opt.MapFrom(src => src.pv2))
                        .ForMember(x => x.PrixVente3, opt => opt.MapFrom(src => src.pv3))
                        .ForMember(x => x.PrixVente4, opt => opt.MapFrom(src => src.pv4))
                        .ForMember(x => x.PrixVente5, opt => opt.MapFrom(src => src.pv5))
                        .ForMember(x => x.PromoId, opt => opt.MapFrom(src => src.PromoId)).MaxDepth(1);

                // SoldeInit and Solde both read the same solde field, so an imported tiers starts
                // with equal balances; for example, solde 150 gives SoldeInit 150 and Solde 150.
                config.CreateMap<TiersJson, Tiers>()
                        .ForMember(x => x.OriginId, opt => opt.MapFrom(src => src.origkey))
                        .ForMember(x => x.IsSpecial, opt => opt.MapFrom(src => src.special))
                        .ForMember(x => x.TarifId, opt => opt.MapFrom(src => src.tarifid))
                        .ForMember(x => x.SoldeInit, opt => opt.MapFrom(src => src.solde))
                        .ForMember(x => x.Solde, opt => opt.MapFrom(src => src.solde))
                        .ForMember(x => x.RegionId, opt => opt.MapFrom(src => src.regionkey)).MaxDepth(1);

                // Here the origin key becomes the entity Id, unlike Produit and Tiers, where it
                // goes to OriginId. ProduitOriginId ties the row to a product through the
                // product's origin key, which Produit stores in OriginId.
                config.CreateMap<ColisageJson, Colisage>()
                        .ForMember(x => x.Id, opt => opt.MapFrom(src => src.OrigKey))
                        .ForMember(x => x.ProduitOriginId, opt => opt.MapFrom(src => src.ProdOrigKey)).MaxDepth(1);

                // CodeSupp follows the same key layout as Colisage.
                config.CreateMap<CodeSuppJson, CodeSupp>()
                        .ForMember(x => x.Id, opt => opt.MapFrom(src => src.OrigKey))
                        .ForMember(x => x.ProduitOriginId, opt => opt.MapFrom(src => src.ProdOrigKey)).MaxDepth(1);

                // The Taxe Id comes from TvaOrigKey, and Produit.TaxeId is read from tvaOrigKey,
                // so a product's TaxeId holds the same key as the Id of its tax.
                config.CreateMap<TaxeJson, Taxe>()
                        .ForMember(x => x.Id, opt => opt.MapFrom(src => src.TvaOrigKey))
                        .ForMember(x => x.Label, opt => opt.MapFrom(src => src.TvaLabel))
                        .ForMember(x => x.Taux, opt => opt.MapFrom(src => src.TvaTaux)).MaxDepth(1);

                // Every member listed here has the same name on both sides.
                config.CreateMap<PromotionJson, Promotion>()
                        .ForMember(x => x.Id, opt => opt.MapFrom(src => src.Id))
                        .ForMember(x => x.Label, opt => opt.MapFrom(src => src.Label))
                        .ForMember(x => x.Description, opt => opt.MapFrom(src => src.Description))
                        .ForMember(x => x.Enabled, opt => opt.MapFrom(src => src.Enabled))
                        .ForMember(x => x.DateDebut, opt => opt.MapFrom(src => src.DateDebut))
                        .ForMember(x => x.DateFin, opt => opt.MapFrom(src => src.DateFin))
                        .ForMember(x => x.Formule, opt => opt.MapFrom(src => src.Formule))
                        .ForMember(x => x.EnabledTarif1, opt => opt.MapFrom(src => src.EnabledTarif1))
                        .ForMember(x => x.EnabledTarif2, opt => opt.MapFrom(src => src.EnabledTarif2))
                        .ForMember(x => x.EnabledTarif3, opt => opt.MapFrom(src => src.EnabledTarif3))
                        .ForMember(x => x.EnabledTarif4, opt => opt.MapFrom(src => src.EnabledTarif4))
                        .ForMember(x => x.EnabledTarif5, opt => opt.MapFrom(src => src.EnabledTarif5))
                        .ForMember(x => x.EnabledPce, opt => opt.MapFrom(src => src.EnabledPce))
                        .ForMember(x => x.EnabledCmpt, opt => opt.MapFrom(src => src.EnabledCmpt))
                        .ForMember(x => x.PromoType, opt => opt.MapFrom(src => src.PromoType)).MaxDepth(1);

                // The Region Id comes from RegionKey, and Tiers.RegionId is read from regionkey,
                // so a tiers' RegionId holds the same key as the Id of its region.
                config.CreateMap<RegionJson, Region>
                    ().ForMember(x => x.Id, opt=> opt.MapFrom(src => src.RegionKey))
                        .ForMember(x => x.Label, opt => opt.MapFrom(src => src.Label)).MaxDepth(1);

                config.CreateMap<ModeJson, Mode>()
                        .ForMember(x => x.Id, opt => opt.MapFrom(src => src.ModeOrigKey))
                        .ForMember(x => x.Label, opt => opt.MapFrom(src => src.ModeLabel))
                        .ForMember(x => x.CalcTimbre, opt => opt.MapFrom(src => src.CalcTimbre)).MaxDepth(1);

                // Famille, Marque, Emplacement, Statut and SousFamille only move OrigKey into Id;
                // their other members map by name.
                config.CreateMap<FamilleJson, Famille>().ForMember(x => x.Id, opt => opt.MapFrom(src => src.OrigKey)).MaxDepth(1);

                config.CreateMap<MarqueJson, Marque>().ForMember(x => x.Id, opt => opt.MapFrom(src => src.OrigKey)).MaxDepth(1);

                config.CreateMap<EmplacementJson, Emplacement>()
                   .ForMember(x => x.Id, opt => opt.MapFrom(src => src.OrigKey)).MaxDepth(1);

                config.CreateMap<StatutJson, Statut>()
                    .ForMember(x => x.Id, opt => opt.MapFrom(src => src.OrigKey)).MaxDepth(1);

                // StatutVisite takes its Id from ResKey and its Label from Lib rather than from
                // origin-key fields.
                config.CreateMap<StatutVisiteJson, StatutVisite>()
                    .ForMember(x => x.Id, opt => opt.MapFrom(src => src.ResKey))
                    .ForMember(x => x.Label, opt => opt.MapFrom(src => src.Lib)).MaxDepth(1);

                config.CreateMap<SousFamilleJson, SousFamille>()
                   .ForMember(x => x.Id, opt => opt.MapFrom(src => src.OrigKey)).MaxDepth(1);

                // LastDate arrives as a string and is read under the current culture, then the
                // invariant culture; a null value or an unreadable text leaves LastDate unset.
                config.CreateMap<HistoPriceJson, HistoPrice>()
                    .ForMember(x => x.LastDate, opt =>
                    {
                        // When the condition is false, LastDate is not assigned and keeps the
                        // destination's current value. ParseDate therefore runs twice per mapped
                        // record: once here and once in MapFrom.
                        opt.Condition(src => ParseDate(src.LastDate).HasValue);
                        // GetValueOrDefault only matters if the condition were skipped; under the
                        // condition the value is always present.
                        opt.MapFrom(src => ParseDate(src.LastDate).GetValueOrDefault());
                    })
                    .ForMember(x => x.LastQte, opt => opt.MapFrom(src => src.LastQte))
                    .ForMember(x => x.LastPrice, opt => opt.MapFrom(src => src.LastPrice)).MaxDepth(1);

                // These same-type maps let a mapper copy one entity's members onto another
                // instance of the same class, matching members by name.
                config.CreateMap<Piece, Piece>();
                config.CreateMap<PieceDetail, PieceDetail>();
                config.CreateMap<Inventaire, Inventaire>();
                config.CreateMap<InventaireDetail, InventaireDetail>();
                config.CreateMap<Tiers, Tiers>();
                config.CreateMap<Produit, Produit>();
                config.CreateMap<Transact, Transact>();

                // The DTO maps have no renames, so a DTO member without a same-named source member
                // is left at its default.
                config.CreateMap<Piece, PieceDto>();
                config.CreateMap<PieceDetail, PieceDetailDto>();
                config.CreateMap<Colisage, ColisageDto>();
                config.CreateMap<Taxe, TaxeDto>();
                config.CreateMap<Tiers, TiersDto>();
                config.CreateMap<PieceType, PieceTypeDto>();
            });
        }

        /// <summary>
        /// Returns null when neither culture can read the text; TryParse fails on null or empty
        /// text, so those also give null.
        /// </summary>
        private static DateTime? ParseDate(string text)
        {
            DateTime value;
            // The current culture is tried first, so text that both cultures can read, such as a
            // day-month order that differs between them, is parsed under the machine's culture.
            // The invariant culture is used only when the first attempt fails.
            if (DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out value)
                || DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out value))
                return value;
            // A null result makes the condition on the LastDate map false, so the field stays
            // unset.
            return null;
        }
    }
}
