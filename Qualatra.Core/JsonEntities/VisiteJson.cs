/*
 * Holds the Visite and Tiers values of one record for Newtonsoft.Json. Each public property wraps
 * a private field under an explicit JsonProperty name. Unlike TransactJson, it has no TiersKey or
 * ModeKey member, and under Newtonsoft's default settings such members in the JSON are ignored.
 */
using Newtonsoft.Json;

namespace Qualatra.Core.JsonEntities
{
    public class VisiteJson
    {
        /// <summary>
        /// These three key fields lack the underscore prefix the other fields use. Only the C#
        /// names differ; the JSON names come from the attributes.
        /// </summary>
        private int visiteScomPeKey;
        private int visiteTiersScomPeKey;
        private int visiteOrigTiersKey;
        
        private string _tiersCode;
        private string _tiersNom;
        private string _tiersAdresse;
        private string _tiersTel;
        private string _tiersFax;
        private int _tiersTypeKey;


        private string _visiteLatitude;
        private string _visiteLongitude;
        /// <summary>
        /// VisiteDate stays a string, so any date text is kept exactly as received and nothing
        /// checks its format.
        /// </summary>
        private string _visiteDate;
        private string _visiteRmqs;
        /// <summary>
        /// VisiteResult is an int, and this class does not interpret its codes.
        /// </summary>
        private int _visiteResult;
        private int _vendeurKey;
        private bool _tiersSpecial;
        private string _tiersLatitude;
        private string _tiersLongitude;

        [JsonProperty("VisiteScomPeKey")]
        public int VisiteScomPeKey { get { return visiteScomPeKey; } set { visiteScomPeKey = value; } }
        [JsonProperty("VisiteTiersScomPeKey")]
        public int VisiteTiersScomPeKey { get { return visiteTiersScomPeKey; } set { visiteTiersScomPeKey = value; } }
        [JsonProperty("VisiteOrigTiersKey")]
        public int VisiteOrigTiersKey { get { return visiteOrigTiersKey; } set { visiteOrigTiersKey = value; } }
        
        
        
        [JsonProperty("TiersCode")]
        public string TiersCode { get { return _tiersCode; } set { _tiersCode = value; } }

        [JsonProperty("TiersNom")]
        public string TiersNom { get { return _tiersNom; } set { _tiersNom = value; } }
        [JsonProperty("TiersAdresse")]
        public string TiersAdresse { get { return _tiersAdresse; } set { _tiersAdresse = value; } }
        [JsonProperty("TiersTel")]
        public string TiersTel { get { return _tiersTel; } set { _tiersTel = value; } }
        [JsonProperty("TiersFax")]
        public string TiersFax { get { return _tiersFax; } set { _tiersFax = value; } }
        /// <summary>
        /// Members missing from the JSON keep their defaults: 0 for the int keys and TiersTypeKey,
        /// null for strings, and false for TiersSpecial.
        /// </summary>
        [JsonProperty("TiersTypeKey")]
        public int TiersTypeKey { get { return _tiersTypeKey; } set { _tiersTypeKey = value; } }
        
        
        [JsonProperty("VisiteLatitude")]
        public string VisiteLatitude { get { return _visiteLatitude; } set { _visiteLatitude = value; } }
        [JsonProperty("VisiteLongitude")]
        public string VisiteLongitude { get { return _visiteLongitude; } set { _visiteLongitude = value; } }
        [JsonProperty("VisiteDate")]
        public string VisiteDate { get { return _visiteDate; } set { _visiteDate = value; } }
        [JsonProperty("VisiteRmqs")]
        public string VisiteRmqs { get { return _visiteRmqs; } set { _visiteRmqs = value; } }
        [JsonProperty("VisiteResult")]
        public int VisiteResult { get { return _visiteResult; } set { _visiteResult = value; } }
        /// <summary>
        /// The JSON member is VisiteVendeurKey while the backing field is _vendeurKey. TransactJson
        /// uses plain VendeurKey for a field with the same name.
        /// </summary>
        [JsonProperty("VisiteVendeurKey")]
        public int VisiteVendeurKey { get { return _vendeurKey; } set { _vendeurKey = value; } }
        [JsonProperty("TiersSpecial")]
        public bool TiersSpecial { get { return _tiersSpecial; } set { _tiersSpecial = value; } }
        /// <summary>
        /// Tiers coordinates are stored apart from VisiteLatitude and VisiteLongitude, and both
        /// pairs are unparsed strings.
        /// </summary>
        [JsonProperty("TiersLatitude")]
        public string TiersLatitude { get { return _tiersLatitude; } set { _tiersLatitude = value; } }
        [JsonProperty("TiersLongitude")]
        public string TiersLongitude { get { return _tiersLongitude; } set { _tiersLongitude = value; } }
    }
}
