/*
 * Plain data holder that Newtonsoft.Json fills from, or writes to, a flat settings object; it has
 * no logic, so any rule about these values lives in the code that reads or sets them. Each
 * JsonProperty string fixes the serialized key, so renaming a C# property keeps the key, while
 * editing an attribute string breaks compatibility with stored or received settings. When a key is
 * missing on deserialization, bools stay false, numbers stay zero and strings stay null.
 */
using Newtonsoft.Json;

namespace Qualatra.Core.JsonEntities
{
    public class SettingsJson
	{
        /// <summary>
        /// The key is lowercase "bdd", while the other keys here match their property names. On
        /// reading, Newtonsoft tries an exact name match first and then falls back to a
        /// case-insensitive match.
        /// </summary>
        [JsonProperty("bdd")]
        public string Bdd { get; set; }

        /// <summary>
        /// The text is kept exactly as serialized; nothing in this class encrypts or decrypts it.
        /// </summary>
        [JsonProperty("CryptedPwd")]
        public string CryptedPwd { get; set; }

        [JsonProperty("Uid")]
        public string Uid { get; set; }

        [JsonProperty("PrintHeader")]
        public bool PrintHeader { get; set; }

        [JsonProperty("RaisonSociale")]
        public string RaisonSociale { get; set; }

        [JsonProperty("Line2")]
        public string Line2 { get; set; }

        [JsonProperty("Adresse")]
        public string Adresse { get; set; }

        [JsonProperty("EtsWebPage")]
        public string EtsWebPage { get; set; }

        [JsonProperty("EtsEmail")]
        public string EtsEmail { get; set; }

        [JsonProperty("Tel")]
        public string Tel { get; set; }

        [JsonProperty("Fax")]
        public string Fax { get; set; }


        [JsonProperty("EtsIdFiscal")]
        public string EtsIdFiscal { get; set; }

        [JsonProperty("EtsRC")]
        public string EtsRC { get; set; }

        [JsonProperty("EtsNIF")]
        public string EtsNIF { get; set; }

        [JsonProperty("EtsNIS")]
        public string EtsNIS { get; set; }

        [JsonProperty("EtsArticle")]
        public string EtsArticle { get; set; }


        [JsonProperty("EtsNCompte")]
        public string EtsNCompte { get; set; }

        [JsonProperty("EtsNCompte2")]
        public string EtsNCompte2 { get; set; }

        [JsonProperty("IsStockManagementEnabled")]
        public bool IsStockManagementEnabled { get; set; }

        /// <summary>
        /// ToleratedDistance and DesiredAccuracy are doubles, so fractional values round-trip.
        /// SearchMaxDistance below is an int and holds whole numbers only.
        /// </summary>
        [JsonProperty("ToleratedDistance")]
        public double ToleratedDistance { get; set; }

        [JsonProperty("DesiredAccuracy")]
        public double DesiredAccuracy { get; set; }

        [JsonProperty("SearchMaxDistance")]
        public int SearchMaxDistance { get; set; }

        [JsonProperty("AllowModifyInfosProds")]
        public bool AllowModifyInfosProds { get; set; }

        [JsonProperty("AllowModifyInfosTiers")]
        public bool AllowModifyInfosTiers { get; set; }

        [JsonProperty("AllowModifySynchCmds")]
        public bool AllowModifySynchCmds { get; set; }

        [JsonProperty("AllowRemoveSynchProds")]
        public bool AllowRemoveSynchProds { get; set; }

        [JsonProperty("AllowRemoveSynchTiers")]
        public bool AllowRemoveSynchTiers { get; set; }

        [JsonProperty("AllowRemoveSynchCmds")]
        public bool AllowRemoveSynchCmds { get; set; }

        [JsonProperty("AllowModifyPrice")]
        public bool AllowModifyPrice { get; set; }

        [JsonProperty("EnableGestionMultiTarif")]
        public bool EnableGestionMultiTarif { get; set; }

        /// <summary>
        /// The three remote paths are plain strings; nothing here checks separators, trailing
        /// slashes or whether the path exists.
        /// </summary>
        [JsonProperty("RemoteDirectoryImportPath")]
        public string RemoteDirectoryImportPath { get; set; }

        [JsonProperty("RemoteDirectoryExportPath")]
        public string RemoteDirectoryExportPath { get; set; }

        [JsonProperty("RemoteDirectoryPhotosPath")]
        public string RemoteDirectoryPhotosPath { get; set; }

        [JsonProperty("VendeurKey")]
        public int VendeurKey { get; set; }

        [JsonProperty("VendeurCode")]
        public string VendeurCode { get; set; }

        [JsonProperty("VendeurNom")]
        public string VendeurNom { get; set; }

        [JsonProperty("IsMarkItemsAsNotSent")]
        public bool IsMarkItemsAsNotSent { get; set; }

        /// <summary>
        /// The flags from here to the end come in pairs that share a prefix (PieceStock,
        /// PieceNonStock, Transact, Visite). One flag of each pair ends in CheckProximite and the
        /// other in SaveCurrentLocation, and each is false when its key is absent.
        /// </summary>
        [JsonProperty("PieceStockCheckProximite")]
        public bool PieceStockCheckProximite { get; set; }

        [JsonProperty("PieceStockSaveCurrentLocation")]
        public bool PieceStockSaveCurrentLocation { get; set; }

        [JsonProperty("PieceNonStockSaveCurrentLocation")]
        public bool PieceNonStockSaveCurrentLocation { get; set; }

        [JsonProperty("PieceNonStockCheckProximite")]
        public bool PieceNonStockCheckProximite { get; set; }

        [JsonProperty("TransactSaveCurrentLocation")]
        public bool TransactSaveCurrentLocation { get; set; }

        [JsonProperty("TransactCheckProximite")]
        public bool TransactCheckProximite { get; set; }

        [JsonProperty("VisiteCheckProximite")]
        public bool VisiteCheckProximite { get; set; }

        [JsonProperty("VisiteSaveCurrentLocation")]
        public bool VisiteSaveCurrentLocation { get; set; }
    }
}
