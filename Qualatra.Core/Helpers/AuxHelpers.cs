/*
 * Holds the lookup lists that other code reads from shared static fields, and fills all of them in
 * one call to InitAux. Seven lists (Familles, Marques, Emplacements, Statuts, Regions, PieceTypes,
 * Modes) are loaded from the data service and sorted. The other ten are built in code from
 * Constants labels, Icons glyphs and colour constants. Until InitAux runs, every list is empty.
 * InitAux can be called again to refresh: it never replaces a list object, it only clears and
 * refills each one.
 */
using System.Collections.Generic;
using System.Linq;
using Qualatra.Core.Entities;
using Qualatra.Core.Entities.Filters;
using Qualatra.Core.Extensions;
using Qualatra.Core.Services.Data;

namespace Qualatra.Core.Helpers
{
    public static class AuxHelpers
    {
        /// <summary>
        /// These fields are public, static and not read-only. The list objects are created once
        /// when the type initialises, and InitAux only changes their contents, so code holding one
        /// of these instances sees later refreshes.
        /// </summary>
        public static IList<Famille> Familles = new List<Famille>();
        public static IList<Marque> Marques = new List<Marque>();
        public static IList<Statut> Statuts = new List<Statut>();
        public static IList<Emplacement> Emplacements = new List<Emplacement>();
        public static IList<Region> Regions = new List<Region>();
        public static IList<PieceType> PieceTypes = new List<PieceType>();
        public static IList<Disponibilite> Dispos = new List<Disponibilite>();
        public static IList<TypeTrans> TypesTrans = new List<TypeTrans>();
        public static IList<TypeTiers> TypesTiers = new List<TypeTiers>();
        public static IList<TypeChargement> TypesChargements = new List<TypeChargement>();
        public static IList<CmdStatus> CmdStatuts = new List<CmdStatus>();
        public static IList<Solde> Soldes = new List<Solde>();
        public static IList<TiersEtat> TiersEtats = new List<TiersEtat>();
        public static IList<DetInvState> DetInvStates = new List<DetInvState>();
        public static IList<Selection> Selections = new List<Selection>();
        public static IList<Mode> Modes = new List<Mode>();
        public static IList<ReVisite> ReVisites = new List<ReVisite>();
        
        /// <summary>
        /// Each block clears its list before refilling it, which keeps repeated calls from adding
        /// duplicate entries. Because Clear runs before GetAll, an exception from the data service
        /// leaves that list empty, while every list after it keeps its previous contents.
        /// </summary>
        public static void InitAux(IDataService dataService) {
            Familles.Clear();
            // Familles are ordered by Code, with Label breaking ties. The other loaded lists sort
            // on Label alone, except PieceTypes.
            dataService.GetAll<Famille>().OrderBy(a => a.Code).ThenBy(a => a.Label).ForEach(a => Familles.Add(a));        
            Marques.Clear();
            dataService.GetAll<Marque>().OrderBy(a => a.Label).ForEach(a => Marques.Add(a)); 
            Emplacements.Clear();
            dataService.GetAll<Emplacement>().OrderBy(a => a.Label).ForEach(a => Emplacements.Add(a));       
            Statuts.Clear();
            dataService.GetAll<Statut>().OrderBy(a => a.Label).ForEach(a => Statuts.Add(a));    
            Regions.Clear();
            dataService.GetAll<Region>().OrderBy(a => a.Label).ForEach(a => Regions.Add(a));    
            
            Dispos.Clear();
            // The Id 0 entry labelled Constants.All comes first in Dispos, CmdStatuts, Soldes,
            // DetInvStates, Selections and ReVisites. Here Insert on the empty list just makes it
            // the first item, so the list ends as Ids 0, 1, 2.
            Dispos.Insert(0, new Disponibilite {Id = 0, Label = Constants.All} );
            Dispos.Add(new Disponibilite {Id = 1, Label = Constants.FilterDispoNonExpirer, IconText = Icons.CalendarCheckOutline} );
            Dispos.Add(new Disponibilite {Id = 2, Label = Constants.FilterDispoExpirer, IconText = Icons.CalendarRemoveOutline} );

            // TypesTiers, TypesChargements, TypesTrans and TiersEtats get no Id 0 entry. Their
            // first item is Id 1, or Id 13 for TypesChargements.
            TypesTiers.Clear();
            TypesTiers.Add(new TypeTiers {Id = 1, Label = Constants.TitleFournisseur, IconText = Icons.LabelVariantOutline, IconColor = Constants.FournisseurTextIconColor});
            TypesTiers.Add(new TypeTiers {Id = 2, Label = Constants.TitleClient, IconText = Icons.LabelVariantOutline, IconColor = Constants.ClientTextIconColor});
            TypesTiers.Add(new TypeTiers {Id = 3, Label = Constants.TitleClisFrns, IconText = Icons.LabelVariantOutline, IconColor = Constants.CliFrnsTextIconColor});

            TypesChargements.Clear();
            // These Ids are 13 and 14 rather than starting at 1 like the other fixed lists. Both
            // entries share one icon and differ only in label and colour.
            TypesChargements.Add(new TypeChargement {Id = 13, Label = Constants.ChargementLabel , IconText = Icons.CarMultipleBicolor, IconColor = Constants.ChargementIconColor});
            TypesChargements.Add(new TypeChargement {Id = 14, Label = Constants.DechargementLabel , IconText = Icons.CarMultipleBicolor, IconColor = Constants.DechargementIconColor});
            
            PieceTypes.Clear();
            // PieceTypes are sorted by Id rather than by Label, so their order follows the stored
            // keys.
            dataService.GetAll<PieceType>().OrderBy(a => a.Id).ForEach(a => PieceTypes.Add(a));    
            
            TypesTrans.Clear();
            TypesTrans.Add(new TypeTrans {Id = 1, Label = Constants.TitleEnc, IconText = Icons.CarMultipleBicolor, IconColor = Constants.EncTextIconColor});
            TypesTrans.Add(new TypeTrans {Id = 2, Label = Constants.TitleDec, IconText = Icons.CarMultipleBicolor, IconColor = Constants.DecTextIconColor});
            
            CmdStatuts.Clear();
            CmdStatuts.Add(new CmdStatus {Id = 1, Label = Constants.CmdEnCours, IconText = "", IconColor = ""});
            CmdStatuts.Add(new CmdStatus {Id = 2, Label = Constants.CmdTerminee, IconText = "", IconColor = ""});
            // Calling Insert at index 0 after the two Adds moves the Constants.All entry to the
            // front. The list ends as Ids 0, 1, 2 rather than 1, 2, 0.
            CmdStatuts.Insert(0, new CmdStatus { Id = 0, Label = Constants.All});
            
            Soldes.Clear();
            Soldes.Add(new Solde {Id = 1, Label = Constants.Debiteur, IconText = "", IconColor = ""});
            Soldes.Add(new Solde {Id = 2, Label = Constants.Crediteur, IconText = "", IconColor = ""});
            Soldes.Add(new Solde {Id = 3, Label = Constants.Solde , IconText = "", IconColor = ""});
            Soldes.Insert(0, new Solde { Id = 0, Label = Constants.All});
            
            TiersEtats.Clear();
            TiersEtats.Add(new TiersEtat {Id = 1, Label = Constants.TiersNew, IconText = "", IconColor = ""});
            TiersEtats.Add(new TiersEtat {Id = 2, Label = Constants.TiersEnCours, IconText = "", IconColor = ""});
            DetInvStates.Clear();
            DetInvStates.Add(new DetInvState {Id = 1, Label = Constants.Pris, IconText = "", IconColor = ""});
            DetInvStates.Add(new DetInvState {Id = 2, Label = Constants.Refuse, IconText = "", IconColor = ""});
            DetInvStates.Insert(0, new DetInvState { Id = 0, Label = Constants.All});
            
            Selections.Clear();
            Selections.Add(new Selection {Id = 1, Label = Constants.Selectionnee, IconText = "", IconColor = ""});
            Selections.Add(new Selection {Id = 2, Label = Constants.NonSelectionnee, IconText = "", IconColor = ""});
            Selections.Insert(0, new Selection { Id = 0, Label = Constants.All});
            
            ReVisites.Clear();
            ReVisites.Insert(0, new ReVisite { Id = 0, Label = Constants.All});
            ReVisites.Add(new ReVisite {Id = 1, Label = Constants.Revisite});
            ReVisites.Add(new ReVisite {Id = 2, Label = Constants.NonRevisite});

            Modes.Clear();
            // Modes are loaded last, after all the fixed lists, and sorted by Label.
            dataService.GetAll<Mode>().OrderBy(a => a.Label).ForEach(a => Modes.Add(a));       
        
        }
    }
}
