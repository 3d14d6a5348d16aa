using System;
using Qualatra.Core.Helpers;

namespace Qualatra.Core.Entities.Dto
{
    /// <summary>
    /// Transfer record for a trading partner, with its balances, position, tariff, region, seller
    /// and send state.
    /// </summary>
    public class TiersDto
    {

        /// <summary>
        ///     Gets or sets the origin identifier.
        /// </summary>
        public int OriginId { get; set; }

        /// <summary>
        ///     Gets or sets the code.
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        ///     Gets or sets the nom.
        /// </summary>
        public string Nom { get; set; }

        /// <summary>
        ///     Gets or sets the adress.
        /// </summary>
        public string Adresse { get; set; }

        /// <summary>
        ///     Gets or sets the phone.
        /// </summary>
        public string Tel { get; set; }

        ///<summary>
        ///     Gets or sets the fax.
        /// </summary>
        public string Fax { get; set; }

        /// <summary>
        ///     Gets or sets the type.
        /// </summary>
        public int Type { get; set; }

        /// <summary>
        ///     Gets or sets the is special.
        /// </summary>
        public bool IsSpecial { get; set; }

        /// <summary>
        ///     Gets or sets the new solde max.
        /// </summary>
        public decimal SoldeMax { get; set; }

        /// <summary>
        ///     Gets or sets the new solde initial.
        /// </summary>
        public decimal SoldeInit { get; set; }

        /// <summary>
        ///     Gets or sets the new solde.
        /// </summary>
        public decimal Solde { get; set; }

        /// <summary>
        ///     Gets or sets the latitude.
        /// </summary>
        public string Latitude { get; set; }

        /// <summary>
        ///     Gets or sets the longitude.
        /// </summary>
        public string Longitude { get; set; }

        /// <summary>
        ///     Gets or sets the positioned.
        /// </summary>
        public bool Positioned { get; set; }

        /// <summary>
        ///     Gets or sets the TarifId.
        /// </summary>
        public int TarifId { get; set; }

        /// <summary>
        ///     Gets or sets the RegionId.
        /// </summary>
        public int RegionId { get; set; }


        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is sent.
        /// </summary>
        /// <value><c>true</c> if this instance is sent; otherwise, <c>false</c>.</value>
        public bool IsSent { get; set; }


        /// <summary>
        /// Gets or sets the vendeur id.
        /// </summary>
        public int VendeurId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [revisit].
        /// </summary>
        /// <value><c>true</c> if [revisit]; otherwise, <c>false</c>.</value>
        public bool Revisit { get; set; }

        /// <summary>
        /// Gets or sets the motif.
        /// </summary>
        /// <value>The motif.</value>
        public string Motif { get; set; }
    }
}
