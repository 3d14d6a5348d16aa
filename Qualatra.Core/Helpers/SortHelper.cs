/*
 * Holds, per screen context string, the fields a record list can be sorted by, and turns a saved
 * sort choice back into its selector. Init stores the preferences service and fills the static
 * lists. GetSortInfos then reads the saved direction and field Id for a context and passes the Id
 * to GetSortField, which looks it up in the dictionary for that context's entity type. All state
 * is static and shared by every caller, and Init must run before GetSortInfos, which uses the
 * stored service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Qualatra.Core.Entities;
using Qualatra.Core.Entities.Extra;
using Qualatra.Core.Extensions;
using Qualatra.Core.Services;

namespace Qualatra.Core.Helpers
{
  public static class SortHelper
  {
    #region properties
    /// <summary>
    /// Two fixed directions, with Id 0 and Id 1, filled by Init; the labels are what a picker
    /// shows.
    /// </summary>
    public static IList<SortType> SortTypes = new List<SortType>();

    /// <summary>
    /// Each dictionary maps a context string to the sortable fields of one entity type, and Init
    /// gives each one a single key. A key must equal a case label in GetSortField exactly, or
    /// lookups for that context return null.
    /// </summary>
    public static IDictionary<string, IList<SortInfo<Produit>>> ProdCtxtSortInfos = new Dictionary<string, IList<SortInfo<Produit>>>();
    public static IDictionary<string, IList<SortInfo<Tiers>>> TiersCtxtSortInfos = new Dictionary<string, IList<SortInfo<Tiers>>>();
    public static IDictionary<string, IList<SortInfo<Piece>>> PiecesCtxtSortInfos = new Dictionary<string, IList<SortInfo<Piece>>>();
    public static IDictionary<string, IList<SortInfo<Transact>>> TransactCtxtSortInfos = new Dictionary<string, IList<SortInfo<Transact>>>();
    public static IDictionary<string, IList<SortInfo<Visite>>> VisiteCtxtSortInfos = new Dictionary<string, IList<SortInfo<Visite>>>();
    public static IDictionary<string, IList<SortInfo<Inventaire>>> InventaireCtxtSortInfos = new Dictionary<string, IList<SortInfo<Inventaire>>>();
    public static IDictionary<string, IList<SortInfo<InventaireDetail>>> InventaireDetailCtxtSortInfos = new Dictionary<string, IList<SortInfo<InventaireDetail>>>();
    /// <summary>
    /// Field names and labels for printing pieces, refilled by Init; nothing else in this class
    /// reads it.
    /// </summary>
    public static IList<string> PrintPieceSortFields = new List<string>();
    /// <summary>
    /// Set only by Init; GetSortInfos dereferences it, so calling that first throws
    /// NullReferenceException.
    /// </summary>
    private static IPrefsService _prefsService;
    #endregion

    #region methods
    /// <summary>
    /// Must run before GetSortInfos, because _prefsService is only set here. Calling it again clears and
    /// refills every list, so it can be repeated without creating duplicate keys.
    /// </summary>
    public static void Init(IPrefsService prefsService)
    {
      _prefsService = prefsService;

      SortTypes.Clear();

      // Ids 0 and 1 here. When a context has no saved direction, GetSortInfos falls back to the
      // stored value 1, the same number as the second entry's Id.
      SortTypes.Add(new SortType { Id = 0, Label = "Croissant" });
      SortTypes.Add(new SortType { Id = 1, Label = "Décroissant" });

      //Maintenance/Produits
      ProdCtxtSortInfos.Clear();
      // Id is the string saved in preferences and matched by GetSortField, DisplayField is the
      // label shown, and SortField picks the key. Dictionary.Add throws on a duplicate key, which
      // the Clear just above prevents when Init runs again.
      ProdCtxtSortInfos.Add("MaintenanceProduitVM", new List<SortInfo<Produit>>
      {
        new SortInfo<Produit>
        {
          // Every context's list starts with an entry whose Id is "Id", the fallback field Id read
          // by GetSortInfos, so a context with no saved field still resolves to a selector.
          Id = nameof(Produit.Id), SortField = r => r.Id, DisplayField = "Id"
        },new SortInfo<Produit>
        {
          Id = nameof(Produit.Code), SortField = r => r.Code, DisplayField = "Code"
        },
        new SortInfo<Produit>
        {
          Id = nameof(Produit.Reference), SortField = r => r.Reference, DisplayField = "Référence"
        },
        new SortInfo<Produit>
        {
          Id = nameof(Produit.CodeBarre), SortField = r => r.CodeBarre, DisplayField = "Code barre"
        },
        new SortInfo<Produit>
        {
          Id = nameof(Produit.Designation), SortField = r => r.Designation, DisplayField = "Désignation"
        },
        new SortInfo<Produit>
        {
          Id = nameof(Produit.Pmp), SortField = r => r.Pmp, DisplayField = "PMP"
        },
        new SortInfo<Produit>
        {
          Id = nameof(Produit.Qte), SortField = r => r.Qte, DisplayField = "Qté"
        },
      });

      //Maintenance/Tiers
      TiersCtxtSortInfos.Clear();
      TiersCtxtSortInfos.Add("MaintenanceTiersVM", new List<SortInfo<Tiers>>
      {
        new SortInfo<Tiers>
        {
          Id = nameof(Tiers.Id), SortField = r => r.Id, DisplayField = "Id"
        },
        new SortInfo<Tiers>
        {
          Id = nameof(Tiers.Code), SortField = r => r.Code, DisplayField = "Code"
        },
        new SortInfo<Tiers>
        {
          Id = nameof(Tiers.Nom), SortField = r => r.Nom, DisplayField = "Nom"
        },
        new SortInfo<Tiers>
        {
          Id = nameof(Tiers.Solde), SortField = r => r.Solde, DisplayField = "Solde"
        },
      });

      //Maintenance/Pieces
      PiecesCtxtSortInfos.Clear();
      PiecesCtxtSortInfos.Add("MaintenancePieceVM", new List<SortInfo<Piece>>
      {
        new SortInfo<Piece>
        {
          Id = nameof(Piece.Id), SortField = r => r.Id, DisplayField = "Id"
        },
        new SortInfo<Piece>
        {
          Id = nameof(Piece.Date), SortField = r => r.Date, DisplayField = nameof(Piece.Date)
        },
        new SortInfo<Piece>
        {
          Id = nameof(Piece.Net), SortField = r => r.Net, DisplayField = "Montant"
        },
        new SortInfo<Piece>
        {
          Id = nameof(Piece.Type), SortField = r => r.Type, DisplayField = nameof(Piece.Type)
        },
        new SortInfo<Piece>
        {
          Id = nameof(Piece.Versement), SortField = r => r.Versement, DisplayField = nameof(Piece.Versement)
        },
      });

      //Maintenance/Transact
      TransactCtxtSortInfos.Clear();
      TransactCtxtSortInfos.Add("MaintenanceTransactVM", new List<SortInfo<Transact>>
      {
        new SortInfo<Transact>
        {
          Id = nameof(Transact.Id), SortField = r => r.Id, DisplayField = "Id"
        },
        new SortInfo<Transact>
        {
          Id = nameof(Transact.Date), SortField = r => r.Date, DisplayField = nameof(Transact.Date)
        },
        new SortInfo<Transact>
        {
          Id = nameof(Transact.Montant), SortField = r => r.Montant, DisplayField = nameof(Transact.Montant)
        },
        new SortInfo<Transact>
        {
          Id = nameof(Transact.Type), SortField = r => r.Type, DisplayField = nameof(Transact.Type)
        },
      });

      //Maintenance/Visite
      VisiteCtxtSortInfos.Clear();
      VisiteCtxtSortInfos.Add("MaintenanceVisiteVM", new List<SortInfo<Visite>>
      {
        new SortInfo<Visite>
        {
          Id = nameof(Visite.Id), SortField = r => r.Id, DisplayField = "Id"
        },
        new SortInfo<Visite>
        {
          Id = nameof(Visite.Date), SortField = r => r.Date, DisplayField = nameof(Visite.Date)
        },
        new SortInfo<Visite>
        {
          Id = nameof(Visite.StatutVisite), SortField = r => r.StatutVisite, DisplayField = "Statut visite"
        },
        new SortInfo<Visite>
        {
          Id = nameof(Visite.Type), SortField = r => r.Type, DisplayField = nameof(Visite.Type)
        },
      });

      //Maintenance/Inventaire
      InventaireCtxtSortInfos.Clear();
      InventaireCtxtSortInfos.Add("MaintenanceInventaireVM", new List<SortInfo<Inventaire>>
      {
        new SortInfo<Inventaire>
        {
          Id = nameof(Inventaire.Id), SortField = r => r.Id, DisplayField = "Id"
        },
        new SortInfo<Inventaire>
        {
          Id = nameof(Inventaire.Date), SortField = r => r.Date, DisplayField = nameof(Inventaire.Date)
        },
        new SortInfo<Inventaire>
        {
          Id = nameof(Inventaire.Valeur), SortField = r => r.Valeur, DisplayField = nameof(Inventaire.Valeur)
        },
      });

      //Maintenance/InventaireDetail
      InventaireDetailCtxtSortInfos.Clear();
      InventaireDetailCtxtSortInfos.Add("MaintenanceInventaireDetailVM", new List<SortInfo<InventaireDetail>>
      {
        new SortInfo<InventaireDetail>
        {
          // The next four Ids come from Produit property names, giving Code, Reference, CodeBarre
          // and Designation, and their selectors read r.Produit. Every detail being sorted
          // therefore needs a non-null Produit, or the selector throws when invoked.
          Id = nameof(InventaireDetail.Id), SortField = r => r.Id, DisplayField = "Id"
        },
        new SortInfo<InventaireDetail>
        {
          Id = nameof(Produit.Code), SortField = r => r.Produit.Code, DisplayField = "Code"
        },
        new SortInfo<InventaireDetail>
        {
          Id = nameof(Produit.Reference), SortField = r => r.Produit.Reference, DisplayField = "Référence"
        },
        new SortInfo<InventaireDetail>
        {
          Id = nameof(Produit.CodeBarre), SortField = r => r.Produit.CodeBarre, DisplayField = "Code barre"
        },
        new SortInfo<InventaireDetail>
        {
          Id = nameof(Produit.Designation), SortField = r => r.Produit.Designation, DisplayField = "Désignation"
        },
        new SortInfo<InventaireDetail>
        {
          Id = nameof(InventaireDetail.Qte), SortField = r => r.Qte, DisplayField = "Qté"
        },
        new SortInfo<InventaireDetail>
        {
          Id = nameof(InventaireDetail.Prix), SortField = r => r.Prix, DisplayField = nameof(InventaireDetail.Prix)
        },
        new SortInfo<InventaireDetail>
        {
          Id = nameof(InventaireDetail.Valeur), SortField = r => r.Valeur, DisplayField = nameof(InventaireDetail.Valeur)
        },
      });

      // Cleared first so a repeated Init starts from an empty list instead of adding to the old
      // contents.
      PrintPieceSortFields.Clear();
      // The list holds property names (Type, Code, Prix) next to display labels (Référence, Code
      // barre, Désignation, Qté), both kinds as they stand.
      PrintPieceSortFields.AddAll(new List<string>
      {
        nameof(Piece.Type), nameof(Produit.Code), "Référence", "Code barre", "Désignation", "Qté",
        nameof(InventaireDetail.Prix)
      }, false);
    }

    /// <summary>
    /// Returns the SortField of the entry whose Id equals sortfieldId in the list registered for
    /// context, typed as object, so the caller must cast it using the entity type the context
    /// implies. An unknown context falls through the switch and returns null. A known context with
    /// no matching Id also returns null. So does a context key absent from its dictionary, because
    /// FirstOrDefault then yields a default KeyValuePair whose Value is null, and the ?. chain
    /// stops. Id matching is exact and case-sensitive.
    /// </summary>
    public static object GetSortField(string context, string sortfieldId)
    {
      object r = null;

      switch (context)
      {
        case "MaintenanceProduitVM":
          {
            KeyValuePair<string, IList<SortInfo<Produit>>> kvp =
              ProdCtxtSortInfos.FirstOrDefault(e => e.Key == context);
            // Each case searches only its own dictionary, so the same Id can resolve to different
            // selectors in different contexts.
            r = kvp.Value?.FirstOrDefault(sortInfo => sortInfo.Id == sortfieldId)?.SortField;
          }
          break;
        case "MaintenanceTiersVM":
          {
            KeyValuePair<string, IList<SortInfo<Tiers>>> kvp =
              TiersCtxtSortInfos.FirstOrDefault(e => e.Key == context);
            r = kvp.Value?.FirstOrDefault(sortInfo => sortInfo.Id == sortfieldId)?.SortField;
          }
          break;
        case "MaintenancePieceVM":
          {
            KeyValuePair<string, IList<SortInfo<Piece>>> kvp =
              PiecesCtxtSortInfos.FirstOrDefault(e => e.Key == context);
            // For Id "Net" this yields the r => r.Net selector; for "Montant" it yields null,
            // since Montant is only the display label.
            r = kvp.Value?.FirstOrDefault(sortInfo => sortInfo.Id == sortfieldId)?.SortField;
          }
          break;
        case "MaintenanceTransactVM":
          {
            KeyValuePair<string, IList<SortInfo<Transact>>> kvp =
              TransactCtxtSortInfos.FirstOrDefault(e => e.Key == context);
            r = kvp.Value?.FirstOrDefault(sortInfo => sortInfo.Id == sortfieldId)?.SortField;
          }
          break;
        case "MaintenanceVisiteVM":
          {
            KeyValuePair<string, IList<SortInfo<Visite>>> kvp =
              VisiteCtxtSortInfos.FirstOrDefault(e => e.Key == context);
            r = kvp.Value?.FirstOrDefault(sortInfo => sortInfo.Id == sortfieldId)?.SortField;
          }
          break;
        case "MaintenanceInventaireVM":
          {
            KeyValuePair<string, IList<SortInfo<Inventaire>>> kvp =
              InventaireCtxtSortInfos.FirstOrDefault(e => e.Key == context);
            r = kvp.Value?.FirstOrDefault(sortInfo => sortInfo.Id == sortfieldId)?.SortField;
          }
          break;
        case "MaintenanceInventaireDetailVM":
          {
            KeyValuePair<string, IList<SortInfo<InventaireDetail>>> kvp =
              InventaireDetailCtxtSortInfos.FirstOrDefault(e => e.Key == context);
            // Here "Code" resolves to r => r.Produit.Code, while under MaintenanceProduitVM the
            // same Id gives r => r.Code.
            r = kvp.Value?.FirstOrDefault(sortInfo => sortInfo.Id == sortfieldId)?.SortField;
          }
          break;
      }

      return r;
    }

    /// <summary>
    /// Builds two preference keys by appending the sort-field and sort suffixes to context, reads
    /// them with fallbacks of 1 and "Id", and resolves the field Id to its selector. Returns the Id
    /// so a caller can reselect it, the direction as an int, and the selector, which is null when
    /// the stored Id is not in the context's list.
    /// </summary>
    public static (string sortFieldId, int sort, object sortField) GetSortInfos(string context)
    {
      string sortFieldKey = $"{context}{ConstantsKey.Suffix_SortField}";
      string sortKey = $"{context}{ConstantsKey.Suffix_Sort}";
      // The int passes through the Constants.Sorted cast and back unchanged, because C# enum casts
      // don't check the value; a stored 5 comes out as 5.
      Constants.Sorted sort = (Constants.Sorted)_prefsService.GetInt(sortKey, 1);
      // The fallback is nameof(Produit.Id), which is "Id". It fits every context, not only the
      // product one, because each list has an entry with that Id.
      string sortFieldId = _prefsService.GetString(sortFieldKey, nameof(Produit.Id));
      object sortField = GetSortField(context, sortFieldId);
      return (sortFieldId, (int)sort, sortField);
    }
    #endregion
  }
}
