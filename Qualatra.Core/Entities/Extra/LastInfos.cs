using System;

namespace Qualatra.Core.Entities.Extra
{
    /// <summary>
    /// Details of a product's most recent purchase; LastDate is a non-nullable DateTime, so it
    /// holds DateTime.MinValue until it is set.
    /// </summary>
    public class LastInfos
    {
        /// <summary>
        /// Dernier prix d'achat
        /// </summary>
        public decimal LastPrice { get; set; }

        /// <summary>
        /// Quantité du dernier achat
        /// </summary>
        public double LastQte { get; set; }

        /// <summary>
        /// Date du dernier achat
        /// </summary>
        public DateTime LastDate { get; set; }
    }
}
