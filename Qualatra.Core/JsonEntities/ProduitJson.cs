/*
 * Carries one product record between JSON text and .NET objects through Newtonsoft.Json, with each
 * property bound to the JSON key named in its JsonProperty attribute. The class holds no logic:
 * keys, codes and prices pass through as given, and a key missing from the JSON leaves its
 * property at the type default (0, or null for strings and nullable types).
 */
using System;
using Newtonsoft.Json;

namespace Qualatra.Core.JsonEntities
{
    public class ProduitJson
    {
        /// <summary>
        /// Non-nullable int, so a missing key reads as 0, while an explicit JSON null makes
        /// Newtonsoft.Json fail to deserialize; the other plain int keys below behave the same.
        /// </summary>
        [JsonProperty(PropertyName = "origkey")] 
        public int origkey { get; set; }
        [JsonProperty(PropertyName = "code")] 
        public String code { get; set; }
        [JsonProperty(PropertyName = "reference")] 
        public String reference { get; set; }
        [JsonProperty(PropertyName = "codebarre")] 
        public String codebarre { get; set; }
        [JsonProperty(PropertyName = "design")] 
        public String design { get; set; }
        [JsonProperty(PropertyName = "tvaOrigKey")] 
        public int tvaOrigKey { get; set; }
        /// <summary>
        /// Prices are decimal, so values such as 0.1 keep their exact base-10 digits, unlike the
        /// double used for qte.
        /// </summary>
        [JsonProperty(PropertyName = "pvmin")] 
        public decimal pvmin { get; set; }
        [JsonProperty(PropertyName = "pvmax")] 
        public decimal pvmax { get; set; }
        [JsonProperty(PropertyName = "pmp")] 
        public decimal pmp { get; set; }
        [JsonProperty(PropertyName = "dpa")] 
        public decimal dpa { get; set; }
        [JsonProperty(PropertyName = "qte")] 
        public double qte { get; set; }
        /// <summary>
        /// Nullable, so a JSON null or missing key yields null; facteurcoli and sousfamkey below
        /// work the same way.
        /// </summary>
        [JsonProperty(PropertyName = "coliOrigKey")] 
        public int? coliOrigKey { get; set; }
        [JsonProperty(PropertyName = "codecoli")] 
        public String codecoli { get; set; }
        [JsonProperty(PropertyName = "labelcoli")] 
        public String labelcoli { get; set; }
        [JsonProperty(PropertyName = "facteurcoli")] 
        public double? facteurcoli { get; set; }
        [JsonProperty(PropertyName = "pv1")] 
        public decimal pv1 { get; set; }
        [JsonProperty(PropertyName = "pv2")] 
        public decimal pv2 { get; set; }
        [JsonProperty(PropertyName = "pv3")] 
        public decimal pv3 { get; set; }
        [JsonProperty(PropertyName = "pv4")] 
        public decimal pv4 { get; set; }
        [JsonProperty(PropertyName = "pv5")] 
        public decimal pv5 { get; set; }
        [JsonProperty(PropertyName = "emplKey")] 
        public int emplKey { get; set; }
        [JsonProperty(PropertyName = "famkey")] 
        public int famkey { get; set; }
        [JsonProperty(PropertyName = "sousfamkey")] 
        public int? sousfamkey { get; set; }
        [JsonProperty(PropertyName = "marquekey")] 
        public int marquekey { get; set; }
        [JsonProperty(PropertyName = "statutkey")] 
        public int statutkey { get; set; }
        /// <summary>
        /// This key is written with a capital O when serialized, unlike the lower-case keys around
        /// it.
        /// </summary>
        [JsonProperty(PropertyName = "Ordre")] 
        public int Ordre { get; set; }
        [JsonProperty(PropertyName = "photo")] 
        public String photo { get; set; }
        /// <summary>
        /// The JSON key PromoKey differs from the property name PromoId, and the value is a string,
        /// not the int Id used in PromotionJson.
        /// </summary>
        [JsonProperty(PropertyName = "PromoKey")] 
        public string PromoId { get; set; }
    }
}
