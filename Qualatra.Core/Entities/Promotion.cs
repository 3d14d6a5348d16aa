/*
 * Promotion is a plain record with auto-properties and, unlike the BindableBase entities, raises
 * no change notifications, so bound views do not refresh when these values are edited in place.
 */
using Qualatra.Core.Entities.Interfaces;

namespace Qualatra.Core.Entities
{
    using System;    
    public class Promotion : IEntityEx 
    {
        public virtual int Id { get; set; }
        public virtual string Label { get; set; }
        public virtual string Description { get; set; }
        public virtual bool Enabled { get; set; }
        /// <summary>
        /// Either date may be null, and nothing here compares DateDebut with DateFin.
        /// </summary>
        public virtual Nullable<System.DateTime> DateDebut { get; set; }
        public virtual Nullable<System.DateTime> DateFin { get; set; }
        /// <summary>
        /// This string is stored as given, with no parsing or validation in this class.
        /// </summary>
        public virtual string Formule { get; set; }
        public virtual bool EnabledTarif1 { get; set; }
        public virtual bool EnabledTarif2 { get; set; }
        public virtual bool EnabledTarif3 { get; set; }
        public virtual bool EnabledTarif4 { get; set; }
        public virtual bool EnabledTarif5 { get; set; }
        public virtual bool EnabledPce { get; set; }
        public virtual bool EnabledCmpt { get; set; }
        public virtual int PromoType { get; set; }
    }
}
