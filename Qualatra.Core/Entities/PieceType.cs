/*
 * Data class for a document type, with no logic of its own: an id, a label, an abbreviation and
 * boolean flags, all stored as plain auto-properties.
 */
using Qualatra.Core.Entities.Interfaces;

namespace Qualatra.Core.Entities
{
    public class PieceType : IEntityEx
    {
        #region Properties

        public virtual int Id { get; set; }

        public virtual string Label { get; set; }

        public virtual string Abr { get; set; }

        /// <summary>
        /// IsEntree and IsSortie are separate flags, and nothing here keeps both, or neither, from
        /// being set.
        /// </summary>
        public virtual bool IsEntree { get; set; }

        public virtual bool IsSortie { get; set; }

        public virtual bool IsStock { get; set; }
        
        public virtual bool IsSpecial { get; set; }
        
        public virtual bool UsePmp { get; set; }
        
        public virtual bool UsePvs { get; set; }

        public virtual bool IsPieceFisc { get; set; }

        /// <summary>
        /// Indique si les éléments contenus dans les lignes vont affecter le compte client tiers
        /// </summary>
        public virtual bool IsCalcSoldeTiers { get; set; }

        #endregion
    }
}
