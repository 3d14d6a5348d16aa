/*
 * Maps a promotion record to and from JSON with Newtonsoft.Json, binding each property to the key
 * in its attribute, which may differ from the property name (Id to Key, Description to Descr).
 * Every property is virtual, so subclasses can override any of them.
 */
using System;
using Newtonsoft.Json;

namespace Qualatra.Core.JsonEntities
{
    public class PromotionJson
    {
        [JsonProperty(PropertyName = "Key")]
        public virtual int Id { get; set; }
        [JsonProperty(PropertyName = "Label")] 
        public virtual string Label { get; set; }
        [JsonProperty(PropertyName = "Descr")]
        public virtual string Description { get; set; }
        [JsonProperty(PropertyName = "Enabled")]
        public virtual bool Enabled { get; set; }
        /// <summary>
        /// Nullable dates: a missing key or JSON null leaves null, so an unset start or end reads
        /// as null rather than DateTime.MinValue.
        /// </summary>
        [JsonProperty(PropertyName = "DateDebut")]
        public virtual DateTime? DateDebut { get; set; }
        [JsonProperty(PropertyName = "DateFin")]
        public virtual DateTime? DateFin { get; set; }
        [JsonProperty(PropertyName = "Formule")]
        public virtual string Formule { get; set; }
        /// <summary>
        /// Each of these flags defaults to false when its key is absent from the JSON.
        /// </summary>
        [JsonProperty(PropertyName = "EnabledTarif1")]
        public virtual bool EnabledTarif1 { get; set; }
        [JsonProperty(PropertyName = "EnabledTarif2")]
        public virtual bool EnabledTarif2 { get; set; }
        [JsonProperty(PropertyName = "EnabledTarif3")]
        public virtual bool EnabledTarif3 { get; set; }
        [JsonProperty(PropertyName = "EnabledTarif4")]
        public virtual bool EnabledTarif4 { get; set; }
        [JsonProperty(PropertyName = "EnabledTarif5")]
        public virtual bool EnabledTarif5 { get; set; }
        [JsonProperty(PropertyName = "EnabledPce")]
        public virtual bool EnabledPce { get; set; }
        [JsonProperty(PropertyName = "EnabledCmpt")]
        public virtual bool EnabledCmpt { get; set; }
        /// <summary>
        /// Plain int, so a missing PromoType key reads as 0.
        /// </summary>
        [JsonProperty(PropertyName = "PromoType")]
        public virtual int PromoType { get; set; }
    }
}
