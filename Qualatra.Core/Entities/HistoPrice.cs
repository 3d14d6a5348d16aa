/*
 * Plain entity storing the last price, last quantity and last date recorded for a TiersKey and
 * ProduitKey pair.
 */
using System;

namespace Qualatra.Core.Entities
{
    public class HistoPrice : Interfaces.IEntityEx
    {
        public virtual int Id { get; set; }
        public virtual int TiersKey { get; set; }
        public virtual int ProduitKey { get; set; }
        public virtual decimal LastPrice { get; set; }
        public virtual double LastQte { get; set; }
        public virtual DateTime LastDate { get; set; }
    }
}
