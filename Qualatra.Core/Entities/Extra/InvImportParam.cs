using Qualatra.Core.Helpers;

namespace Qualatra.Core.Entities.Extra
{
    /// <summary>
    /// Filter options for an inventory import; each key selects one product grouping, and OptQte
    /// chooses which quantity is taken.
    /// </summary>
    public class InvImportParam
    {
        /// <summary>
        /// Clé de famille de produit sélectionnée pour importation
        /// </summary>
        public int FamilleKey { get; set; }

        /// <summary>
        /// Clé de sous-famille de produit sélectionnée pour importation
        /// </summary>
        public int SousFamilleKey { get; set; }

        /// <summary>
        /// Clé d'emplacement sélectionnée pour importation
        /// </summary>
        public int EmplacementKey { get; set; }

        /// <summary>
        /// Clé de marque sélectionnée pour importation
        /// </summary>
        public int MarqueKey { get; set; }

        /// <summary>
        /// Clé de statut sélectionné pour importation
        /// </summary>
        public int StatutKey { get; set; }

        /// <summary>
        /// Option à prendre en calcul pour la quantité importée,
        /// soit quantité d'inventaire ou quantité en stock
        /// </summary>
        public Constants.InvImportQteOption OptQte { get; set; }

    }
}
