/*
 * Holds the Tiers and Transact values of one record for Newtonsoft.Json to read from or write to
 * JSON. Each public property wraps a private field and maps to a JSON member through an explicit
 * JsonProperty name. The class does no validation or conversion of its own.
 */
using System;
using Newtonsoft.Json;

namespace Qualatra.Core.JsonEntities
{
    public class TransactJson
    {
        /// <summary>
        /// Members absent from the incoming JSON are never set, so their fields keep the defaults:
        /// 0 for the int keys, null for strings, false for _tiersSpecial and DateTime.MinValue for
        /// _transactDate.
        /// </summary>
        private int _tiersKey;
        private int _tiersScomPeKey;
        private string _tiersCode;
        private string _tiersNom;
        private string _tiersAdresse;
        private string _tiersTel;
        private string _tiersFax;
        private int _tiersTypeKey;
        private int _transactKey;
        /// <summary>
        /// TransactDate is a DateTime, so Newtonsoft.Json parses the JSON text into a date on read.
        /// VisiteJson keeps its VisiteDate as a plain string instead.
        /// </summary>
        private DateTime _transactDate;
        private string _transactDescription;
        /// <summary>
        /// A decimal keeps the amount exact, without the binary rounding a double would add.
        /// </summary>
        private decimal _transactMontant;
        private string _transactRef;
        /// <summary>
        /// Coordinates are stored as strings and never parsed here.
        /// TransactLongitude/TransactLatitude and TiersLongitude/TiersLatitude are two separate
        /// pairs.
        /// </summary>
        private string _transactLongitude;
        private string _transactLatitude;
        private string _tiersLongitude;
        private string _tiersLatitude;
        private bool _tiersSpecial;
        private int _vendeurKey;
        private int _modeKey;

        [JsonProperty("TiersKey")]
        public int TiersKey { get { return _tiersKey; } set { _tiersKey = value; } }

        [JsonProperty("TiersScomPeKey")]
        public int TiersScomPeKey { get { return _tiersScomPeKey; } set { _tiersScomPeKey = value; } }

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
        [JsonProperty("TiersTypeKey")]
        public int TiersTypeKey { get { return _tiersTypeKey; } set { _tiersTypeKey = value; } }

        [JsonProperty("TransactKey")]
        public int TransactKey { get { return _transactKey; } set { _transactKey = value; } }

        [JsonProperty("TransactDate")]
        public DateTime TransactDate { get { return _transactDate; } set { _transactDate = value; } }

        [JsonProperty("TransactDescription")]
        public string TransactDescription { get { return _transactDescription; } set { _transactDescription = value; } }

        [JsonProperty("TransactMontant")]
        public decimal TransactMontant { get { return _transactMontant; } set { _transactMontant = value; } }

        /// <summary>
        /// The JSON name is TransRef, not TransactRef, even though the backing field is
        /// _transactRef. A payload that uses TransactRef would leave this property null.
        /// </summary>
        [JsonProperty("TransRef")]
        public string TransRef { get { return _transactRef; } set { _transactRef = value; } }

        [JsonProperty("TransactLongitude")]
        public string TransactLongitude { get { return _transactLongitude; } set { _transactLongitude = value; } }

        [JsonProperty("TransactLatitude")]
        public string TransactLatitude { get { return _transactLatitude; } set { _transactLatitude = value; } }

        [JsonProperty("TiersLongitude")]
        public string TiersLongitude { get { return _tiersLongitude; } set { _tiersLongitude = value; } }
        [JsonProperty("TiersLatitude")]
        public string TiersLatitude { get { return _tiersLatitude; } set { _tiersLatitude = value; } }
        [JsonProperty("TiersSpecial")]
        public bool TiersSpecial { get { return _tiersSpecial; } set { _tiersSpecial = value; } }
        [JsonProperty("VendeurKey")]
        public int VendeurKey { get { return _vendeurKey; } set { _vendeurKey = value; } }
        [JsonProperty("ModeKey")]
        public int ModeKey { get { return _modeKey; } set { _modeKey = value; } }
    }
}
