/*
 * Holds three decimal figures, AncienSolde, Versements and NouveauSolde, set together through the
 * constructor and still writable afterwards.
 */
namespace Qualatra.Core.Entities.Extra
{
    public class InfosSoldeTiers
    {
        #region Constructors(1) - public

        /// <summary>
        /// Stores each argument as given; NouveauSolde is not computed from the other two, so
        /// keeping the three consistent is left to the caller.
        /// </summary>
        public InfosSoldeTiers(decimal ancienSolde, decimal versements, decimal nouveauSolde)
        {
            AncienSolde = ancienSolde;
            Versements = versements;
            NouveauSolde = nouveauSolde;
        }

        #endregion Constructors

        #region Properties(3) - public

        public decimal AncienSolde { get; set; }

        public decimal NouveauSolde { get; set; }

        public decimal Versements { get; set; }

        #endregion Properties
    }
}
