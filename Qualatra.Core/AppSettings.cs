/*
 * Keeps the app's settings in memory as properties on one object and moves them to and from an
 * injected preferences service. LoadAllSettings reads each key with a typed Get call that carries
 * a fallback value, and assigns the result through the matching property. SaveAllSettings writes
 * the current values back with typed Set calls and then calls Checkpoint on the same service. Most
 * properties notify through Prism's SetProperty, while a few plain setters change silently. The
 * backing fields and the service reference are the only state. Nothing is read until
 * LoadAllSettings runs, so it must be called before values are used.
 */
using System;
using System.Text;
using Qualatra.Core.Services;
using Qualatra.Core.Helpers;
using Prism.Mvvm;

namespace Qualatra.Core
{
    /// <summary>
    /// Holds every app setting as a bindable property. Values live only in memory until
    /// SaveAllSettings writes them through the preferences service, and they come back from it
    /// through LoadAllSettings.
    /// </summary>
    public class AppSettings : BindableBase, IAppSettings
    {
        #region Properties : private 

        /// <summary>
        /// Assigned once in the constructor and never replaced. It is not checked for null, so a
        /// null service only fails later, with a NullReferenceException on the first Get or Set
        /// call in LoadAllSettings or SaveAllSettings.
        /// </summary>
        private readonly IPrefsService prefsService;

        #endregion

        #region Properties : options 

        /// <summary>
        /// Loaded with a fallback of true, so this reads true on a fresh install until someone
        /// stores false and saves.
        /// </summary>
        public bool BackupBeforeImport
        {
            get => backupBeforeImport;
            // SetProperty from Prism raises PropertyChanged only when the new value differs from
            // the stored one, so assigning the same value again notifies nobody.
            set => SetProperty(ref backupBeforeImport, value);
        }

        /// <summary>
        /// A plain setter with no SetProperty, so changing it raises no PropertyChanged. Bound
        /// screens only see the new value when they read it again.
        /// </summary>
        public int DefaultTheme { get => defaultTheme; set => defaultTheme = value; }

        /// <summary>
        /// Exposed as SecureSynch but backed by isSecureSynch and stored under PrefsSecureSynch. It
        /// loads as false when the key has never been written.
        /// </summary>
        public bool SecureSynch
        {
            get => isSecureSynch;
            set => SetProperty(ref isSecureSynch, value);
        }

        /// <summary>
        /// Loads as false when unset. Writing true raises PropertyChanged once; writing true again
        /// raises nothing, because the stored value already matches.
        /// </summary>
        public bool IsCodeClisRequired
        {
            get => isCodeClisRequired;
            set => SetProperty(ref isCodeClisRequired, value);
        }

        /// <summary>
        /// Falls back to false on load and is written back under PrefsShowHistoPrice by
        /// SaveAllSettings.
        /// </summary>
        public bool ShowHistoPrice
        {
            get => showHistoPrice;
            set => SetProperty(ref showHistoPrice, value);
        }
        /// <summary>
        /// Assigned directly without change notification. It is loaded from and saved to its own
        /// key like the notifying properties.
        /// </summary>
        public bool LicActivated { get => liceActivated; set => liceActivated = value; }

        /// <summary>
        /// These photo flags and the listing styles below use plain setters and raise no change
        /// notification. They are still loaded and saved like the rest.
        /// </summary>
        public bool ProdEditDisplayPhoto { get => isProdEditDisplayPhoto; set => isProdEditDisplayPhoto = value; }
        /// <summary>
        /// Like ProdEditDisplayPhoto, this flag loads with a fallback of false and changes without
        /// any PropertyChanged event.
        /// </summary>
        public bool ProdInfosDisplayPhoto { get => isProdInfosDisplayPhoto; set => isProdInfosDisplayPhoto = value; }
        public bool InvDetDisplayPhoto { get => isInvDetDisplayPhoto; set => isInvDetDisplayPhoto = value; }
        public bool PceDetDisplayPhoto { get => isPceDetDisplayPhoto; set => isPceDetDisplayPhoto = value; }
        /// <summary>
        /// Each listing style is a plain int with no range check. Any integer assigned here,
        /// including a negative one, is held as given.
        /// </summary>
        public int ProduitListing { get => defaultProduitListing; set => defaultProduitListing = value; }
        public int QaListing { get => defaultQaListing; set => defaultQaListing = value; }
        public int PceListing { get => defaultPceListing; set => defaultPceListing = value; }
        public int InvListing { get => defaultInvListing; set => defaultInvListing = value; }
        /// <summary>
        /// Reads its value from the key PrefsProdFdrViewStyle, whose name differs from the property
        /// name. Searching for FdrListing alone does not find the key.
        /// </summary>
        public int FdrListing { get => defaultFdrListing; set => defaultFdrListing = value; }

        #endregion

        #region Constructors 

        /// <summary>
        /// The constructor only stores the service and reads nothing. Until LoadAllSettings runs,
        /// every property holds its type default (false, 0, null), not the defaults given in
        /// LoadAllSettings.
        /// </summary>
        public AppSettings(IPrefsService prefsService)
        {
            // Only the reference is kept. No Get call happens here, so a freshly built instance
            // reports false, 0 and null until LoadAllSettings runs.
            this.prefsService = prefsService;
        }

        #endregion

        #region Methods : public 

        /// <summary>
        /// Falls back to true, one of the options enabled on a fresh install.
        /// </summary>
        public bool DisplayPvs
        {
            get => isDisplayPvs;
            set => SetProperty(ref isDisplayPvs, value);
        }

        /// <summary>
        /// The property is spelled CmdsComptabilserVersements, its field cmdsComptabliserVers and
        /// its key PrefsCmdsComptabilserVersements. A rename has to keep the key constant, or
        /// stored values will not be found. The fallback is false.
        /// </summary>
        public bool CmdsComptabilserVersements
        {
            get => cmdsComptabliserVers;
            set => SetProperty(ref cmdsComptabliserVers, value);
        }

        /// <summary>
        /// Falls back to true on load. SaveAllSettings writes it near the top, right after
        /// ShowHistoPrice.
        /// </summary>
        public bool DisplayPrintParams
        {
            get => isDisplayPrintParams;
            set => SetProperty(ref isDisplayPrintParams, value);
        }

        /// <summary>
        /// Holds an int piece type with a fallback of 6. Nothing here checks it against a list of
        /// valid types, so any int is stored and saved.
        /// </summary>
        public int PieceCreatePieceDefType
        {
            get => pieceCreatePieceDefType;
            set => SetProperty(ref pieceCreatePieceDefType, value);
        }

        /// <summary>
        /// Shares the fallback of 6 with PieceCreatePieceDefType but is read and written under its
        /// own key, so the two can diverge once either is changed.
        /// </summary>
        public int QuickAddCreatePieceDefType
        {
            get => quickAddCreatePieceDefType;
            set => SetProperty(ref quickAddCreatePieceDefType, value);
        }

        /// <summary>
        /// Despite its name it holds an int. It starts at 0 when nothing is stored, and each change
        /// notifies listeners.
        /// </summary>
        public int LastTabName { get => lastTabName; set => SetProperty(ref lastTabName, value); }
        /// <summary>
        /// Server and the remote directory paths are plain strings loaded with their own fallbacks.
        /// A property raises no notification when it is set to the same string again.
        /// </summary>
        public string Server { get => server; set => SetProperty(ref server, value); }
        /// <summary>
        /// Keeps the exact case it was given until a save and reload. For example, if memory holds
        /// "Internal" and the store holds "internal", reloading assigns a different string,
        /// SetProperty compares ordinally and raises PropertyChanged.
        /// </summary>
        public string DataStorage { get => dataStorage; set => SetProperty(ref dataStorage, value); }
        /// <summary>
        /// This and the other remote directory paths are independent strings. Nothing here joins
        /// them to Server or checks that they are well formed.
        /// </summary>
        public string RemoteDirectoryConfigsPath { get => remoteDirectoryConfigsPath; set => SetProperty(ref remoteDirectoryConfigsPath, value); }
        public string RemoteDirectoryImportPath { get => remoteDirectoryImportPath; set => SetProperty(ref remoteDirectoryImportPath, value); }
        public string RemoteDirectoryExportPath { get => remoteDirectoryExportPath; set => SetProperty(ref remoteDirectoryExportPath, value); }
        public string RemoteDirectoryPhotoPath { get => remoteDirectoryPhotoPath; set => SetProperty(ref remoteDirectoryPhotoPath, value); }
        public string RemoteDirectoryReportsPath { get => remoteDirectoryReportsPath; set => SetProperty(ref remoteDirectoryReportsPath, value); }
        /// <summary>
        /// Loaded later in LoadAllSettings than the first four paths, in the same block as the
        /// company details, but it follows the same rule of falling back to its own default
        /// constant.
        /// </summary>
        public string RemoteDirectorySynthesesPath { get => remoteDirectorySynthesesPath; set => SetProperty(ref remoteDirectorySynthesesPath, value); }

        /// <summary>
        /// The three footers fall back to an empty string and are stored verbatim. Any text,
        /// including line breaks, is kept as given.
        /// </summary>
        public string Footer1 { get => footer1; set => SetProperty(ref footer1, value); }
        public string Footer2 { get => footer2; set => SetProperty(ref footer2, value); }
        public string Footer3 { get => footer3; set => SetProperty(ref footer3, value); }
        /// <summary>
        /// Falls back to false. The printing flags that follow mix defaults: RemoveDiacritics,
        /// PrintTotals, PrintHeader and ShowTotalUv start true, while this one, PromotionEnabled
        /// and AlwaysPrintQteWithDecPoint start false.
        /// </summary>
        public bool AlwaysPrintInUppercase
        {
            get => isAlwaysPrintInUppercase;
            set => SetProperty(ref isAlwaysPrintInUppercase, value);
        }

        public bool PromotionEnabled
        {
            get => isPromotionEnabled;
            set => SetProperty(ref isPromotionEnabled, value);
        }

        /// <summary>
        /// One of the printing flags that start as true on a fresh install.
        /// </summary>
        public bool RemoveDiacritics
        {
            get => isRemoveDiacritics;
            set => SetProperty(ref isRemoveDiacritics, value);
        }

        public bool AlwaysPrintQteWithDecPoint
        {
            get => isAlwaysPrintQteWithDecPoint;
            set => SetProperty(ref isAlwaysPrintQteWithDecPoint, value);
        }

        /// <summary>
        /// Falls back to true, like PrintHeader and ShowTotalUv below.
        /// </summary>
        public bool PrintTotals
        {
            get => isPrintTotals;
            set => SetProperty(ref isPrintTotals, value);
        }

        public bool PrintHeader
        {
            get => isPrintHeader;
            set => SetProperty(ref isPrintHeader, value);
        }

        public bool ShowTotalUv
        {
            get => isShowTotalUv;
            set => SetProperty(ref isShowTotalUv, value);
        }

        /// <summary>
        /// Held as a plain string with an empty fallback. No parsing or address validation happens
        /// here, so an empty or malformed value reaches its consumer unchanged.
        /// </summary>
        public string PrinterIpAddress { get => printerIpAddress; set => SetProperty(ref printerIpAddress, value); }

        /// <summary>
        /// Any int is accepted, including 0 or values outside the TCP port range. The fallback of
        /// 9100 only applies when the key is absent.
        /// </summary>
        public int PrinterPort { get => printerPort; set => SetProperty(ref printerPort, value); }

        /// <summary>
        /// Stored as an int with no range check. A value like 70000 would be saved and reloaded as
        /// is.
        /// </summary>
        public int DefaultPort { get => defaultPort; set => SetProperty(ref defaultPort, value); }
        /// <summary>
        /// A stored 0 or a negative number is loaded unchanged. The 5000 fallback applies only when
        /// the key was never written.
        /// </summary>
        public int Timeout { get => timeout; set => SetProperty(ref timeout, value); }
        /// <summary>
        /// Falls back to an empty string and is written back unchanged.
        /// </summary>
        public string UserName { get => userName; set => SetProperty(ref userName, value); }
        /// <summary>
        /// The password is loaded and saved as the same string it was given. Nothing in this class
        /// changes it.
        /// </summary>
        public string Password { get => password; set => SetProperty(ref password, value); }
        public int DefaultCodePage { get => defaultCodePage; set => SetProperty(ref defaultCodePage, value); }
        /// <summary>
        /// A free-form string with an empty fallback. Its format is not checked here.
        /// </summary>
        public string BluetoothDeviceAddress { get => bluetoothDeviceAddress; set => SetProperty(ref bluetoothDeviceAddress, value); }
        /// <summary>
        /// This and the other model id properties default to an empty string. An empty id therefore
        /// means no model was ever chosen.
        /// </summary>
        public string DefaultPieceModelId { get => defaultPieceModelId; set => SetProperty(ref defaultPieceModelId, value); }
        public string DefaultPieceHtmlModelId { get => defaultPieceHtmlModelId; set => SetProperty(ref defaultPieceHtmlModelId, value); }
        public string DefaultTransactModelId { get => defaultTransactModelId; set => SetProperty(ref defaultTransactModelId, value); }
        public string DefaultTransactHtmlModelId { get => defaultTransactHtmlModelId; set => SetProperty(ref defaultTransactHtmlModelId, value); }
        /// <summary>
        /// The property is DefaultChrgModelId while its field is defaultChrgModrlId. The key
        /// follows the property name, PrefsDefaultChrgModelId.
        /// </summary>
        public string DefaultChrgModelId { get => defaultChrgModrlId; set => SetProperty(ref defaultChrgModrlId, value); }
        public string DefaultEtalageModelId { get => defaultEtalageModelId; set => SetProperty(ref defaultEtalageModelId, value); }
        public string DefaultCodeBarreModelId { get => defaultCodeBarreModelId; set => SetProperty(ref defaultCodeBarreModelId, value); }
        /// <summary>
        /// Notifies on change like the other printer settings. The -1 fallback is described where
        /// it is loaded.
        /// </summary>
        public int PrinterType { get => printerType; set => SetProperty(ref printerType, value); }

        /// <summary>
        /// Falls back to false, so photo data is treated as uncompressed by default as far as this
        /// flag is concerned.
        /// </summary>
        public bool IsPhotoDataCompressed
        {
            get => isPhotoDataCompressed;
            set => SetProperty(ref isPhotoDataCompressed, value);
        }
        /// <summary>
        /// These three photo ints are independent and not clamped. A quality of 150 or a size of 0
        /// would be stored and reloaded unchanged.
        /// </summary>
        public int CustomPhotoSize { get => customPhotoSize; set => SetProperty(ref customPhotoSize, value); }
        public int ImageFormat { get => imageFormat; set => SetProperty(ref imageFormat, value); }
        public int PhotoCompressionQuality { get => photoCompressionQuality; set => SetProperty(ref photoCompressionQuality, value); }

        /// <summary>
        /// Decimal type, so it is read and written with the decimal Get and Set calls and not the
        /// double ones.
        /// </summary>
        public decimal TauxTimbre { get => tauxTimbre; set => SetProperty(ref tauxTimbre, value); }
        /// <summary>
        /// Notification uses decimal equality, which ignores scale. Changing 2500.0M to 2500.00M
        /// raises no PropertyChanged, because the two values compare equal.
        /// </summary>
        public decimal MaxValueTimbre { get => maxValueTimbre; set => SetProperty(ref maxValueTimbre, value); }

        /// <summary>
        /// Falls back to true, and it is among the first values SaveAllSettings writes.
        /// </summary>
        public bool IsStockManagementEnabled
        {
            get => isStockManagementEnabled;
            set => SetProperty(ref isStockManagementEnabled, value);
        }

        /// <summary>
        /// Falls back to true. It is saved under PrefsAlwaysMinimizeGeneratedJsonFile right after
        /// the two decimal values.
        /// </summary>
        public bool AlwaysMinimizeGeneratedJsonFile
        {
            get => alwaysMinimizeGeneratedJsonFile;
            set => SetProperty(ref alwaysMinimizeGeneratedJsonFile, value);
        }

        /// <summary>
        /// UseAnimation and UseFocus both fall back to false, while the two extended-search flags
        /// below fall back to true.
        /// </summary>
        public bool UseAnimation { get => useAnimation; set => SetProperty(ref useAnimation, value); }
        public bool UseFocus { get => useFocus; set => SetProperty(ref useFocus, value); }
        public bool TiersExtendSearchOtherFields { get => tiersExtendSearchOtherFields; set => SetProperty(ref tiersExtendSearchOtherFields, value); }

        public bool ProdsExtendSearchOtherFields { get => prodsExtendSearchOtherFields; set => SetProperty(ref prodsExtendSearchOtherFields, value); }

        /// <summary>
        /// The product search flags fall back to true, except IsSearchByCodeSuppProduitEnabled,
        /// which falls back to false. The flags are independent, so all of them can be false at the
        /// same time; nothing here prevents that.
        /// </summary>
        public bool IsSearchByCodeProduitEnabled { get => isSearchByCodeProduitEnabled; set => SetProperty(ref isSearchByCodeProduitEnabled, value); }

        public bool IsSearchByCodeSuppProduitEnabled { get => isSearchByCodeSuppProduitEnabled; set => SetProperty(ref isSearchByCodeSuppProduitEnabled, value); }

        public bool IsSearchByCodeColisIncluded { get => isSearchByCodeColisIncluded; set => SetProperty(ref isSearchByCodeColisIncluded, value); }

        public bool IsSearchByRefProduitEnabled { get => isSearchByRefProduitEnabled; set => SetProperty(ref isSearchByRefProduitEnabled, value); }

        public bool IsSearchByBcProduitEnabled { get => isSearchByBcProduitEnabled; set => SetProperty(ref isSearchByBcProduitEnabled, value); }

        public bool IsSearchByDesignProduitEnabled { get => isSearchByDesignProduitEnabled; set => SetProperty(ref isSearchByDesignProduitEnabled, value); }

        /// <summary>
        /// The two tiers search flags, by code and by name, both fall back to true.
        /// </summary>
        public bool IsSearchByCodeTiersIncluded { get => isSearchByCodeTiersIncluded; set => SetProperty(ref isSearchByCodeTiersIncluded, value); }

        public bool IsSearchByNomTiersIncluded { get => isSearchByNomTiersIncluded; set => SetProperty(ref isSearchByNomTiersIncluded, value); }

        /// <summary>
        /// The property is PieceOptQte but the key is PrefsPieceQteOption. The two names differ, so
        /// search by the key when tracing stored data.
        /// </summary>
        public int PieceOptQte { get => pieceOptQte; set => SetProperty(ref pieceOptQte, value); }

        /// <summary>
        /// An int option with a fallback of 0, saved and loaded under PrefsInvQteOption.
        /// </summary>
        public int InvQteOption { get => invQteOption; set => SetProperty(ref invQteOption, value); }

        /// <summary>
        /// The entry-screen flags have mixed fallbacks. The two inventory flags and the piece
        /// detail flag start false, while AlwaysDisplayAddOptionsPiece starts true.
        /// </summary>
        public bool AlwaysShowInvDetailEditPage { get => alwaysShowInvDetailEditPage; set => SetProperty(ref alwaysShowInvDetailEditPage, value); }

        public bool AlwaysDisplayAddOptionsInv { get => alwaysDisplayAddOptionsInv; set => SetProperty(ref alwaysDisplayAddOptionsInv, value); }

        public bool AlwaysShowPieceDetailEditPage { get => alwaysShowPieceDetailEditPage; set => SetProperty(ref alwaysShowPieceDetailEditPage, value); }

        public bool AlwaysDisplayAddOptionsPiece { get => alwaysDisplayAddOptionsPiece; set => SetProperty(ref alwaysDisplayAddOptionsPiece, value); }

        /// <summary>
        /// AlwaysAskForPieceType, VisteAskForTypeTiers and FastCreateAskPieceType all fall back to
        /// true.
        /// </summary>
        public bool AlwaysAskForPieceType { get => alwaysAskForPieceType; set => SetProperty(ref alwaysAskForPieceType, value); }

        public bool VisteAskForTypeTiers { get => visteAskForTypeTiers; set => SetProperty(ref visteAskForTypeTiers, value); }

        public bool FastCreateAskPieceType { get => fastCreateAskPieceType; set => SetProperty(ref fastCreateAskPieceType, value); }

        /// <summary>
        /// AutoFillPiece and AutoFillPieceAllType both fall back to false, independently of each
        /// other.
        /// </summary>
        public bool AutoFillPiece { get => autoFillPiece; set => SetProperty(ref autoFillPiece, value); }

        public bool AlwaysShowDispoInfos { get => alwaysShowDispoInfos; set => SetProperty(ref alwaysShowDispoInfos, value); }

        public bool AutoFillPieceAllType { get => autoFillPieceAllType; set => SetProperty(ref autoFillPieceAllType, value); }

        /// <summary>
        /// Falls back to true and is saved under PrefsUseQteColisIfProduitGereParColis.
        /// </summary>
        public bool UseQteColisIfProduitGereParColis { get => useQteColisIfProduitGereParColis; set => SetProperty(ref useQteColisIfProduitGereParColis, value); }

        /// <summary>
        /// The property is SearckByKw but the key is PrefsPerformSearckByKw. TiersSearckByKw
        /// follows the same pattern with PrefsTiersPerformSearckByKw.
        /// </summary>
        public bool SearckByKw { get => searckByKw; set => SetProperty(ref searckByKw, value); }

        public bool DispAdvSrch { get => dispAdvSrch; set => SetProperty(ref dispAdvSrch, value); }

        public bool TiersSearckByKw { get => tiersSearckByKw; set => SetProperty(ref tiersSearckByKw, value); }

        public bool TiersDispAdvSrch { get => tiersDispAdvSrch; set => SetProperty(ref tiersDispAdvSrch, value); }

        /// <summary>
        /// These three location values are doubles, saved with SetDouble and read with GetDouble.
        /// Their fallbacks of 100, 10 and 100 are plain numbers with no unit attached here.
        /// </summary>
        public double ToleratedDistance { get => toleratedDistance; set => SetProperty(ref toleratedDistance, value); }

        public double TimeoutGetCurrentPosition { get => timeoutGetCurrentPosition; set => SetProperty(ref timeoutGetCurrentPosition, value); }

        public double DesiredAccuracy { get => desiredAccuracy; set => SetProperty(ref desiredAccuracy, value); }

        /// <summary>
        /// An int, unlike the three doubles above it, so it goes through GetInt and SetInt.
        /// </summary>
        public int SearchMaxDistance { get => searchMaxDistance; set => SetProperty(ref searchMaxDistance, value); }

        /// <summary>
        /// Falls back to false.
        /// </summary>
        public bool IsTrafficEnabled { get => isTrafficEnabled; set => SetProperty(ref isTrafficEnabled, value); }

        /// <summary>
        /// MoveImportedData falls back to true and RemoveImportedData to false. Nothing here makes
        /// them mutually exclusive, so both can be true at once.
        /// </summary>
        public bool MoveImportedData { get => moveImportedData; set => SetProperty(ref moveImportedData, value); }

        public bool RemoveImportedData { get => removeImportedData; set => SetProperty(ref removeImportedData, value); }

        /// <summary>
        /// The eight location flags that follow all fall back to false and use Perm keys on both
        /// load and save.
        /// </summary>
        public bool PieceStockCheckProximite { get => pieceStockCheckProximite; set => SetProperty(ref pieceStockCheckProximite, value); }

        public bool PieceStockSaveCurrentLocation { get => pieceStockSaveCurrentLocation; set => SetProperty(ref pieceStockSaveCurrentLocation, value); }

        public bool PieceNonStockCheckProximite { get => pieceNonStockCheckProximite; set => SetProperty(ref pieceNonStockCheckProximite, value); }
        public bool PieceNonStockSaveCurrentLocation { get => pieceNonStockSaveCurrentLocation; set => SetProperty(ref pieceNonStockSaveCurrentLocation, value); }

        public bool VisiteCheckProximite { get => visiteCheckProximite; set => SetProperty(ref visiteCheckProximite, value); }

        public bool VisiteSaveCurrentLocation { get => visiteSaveCurrentLocation; set => SetProperty(ref visiteSaveCurrentLocation, value); }

        public bool TransactCheckProximite { get => transactCheckProximite; set => SetProperty(ref transactCheckProximite, value); }

        public bool TransactSaveCurrentLocation { get => transactSaveCurrentLocation; set => SetProperty(ref transactSaveCurrentLocation, value); }

        /// <summary>
        /// Its key starts with Prefs, while the two update flags below use Perm keys. All three
        /// fall back to true.
        /// </summary>
        public bool IsUseCached { get => isUseCached; set => SetProperty(ref isUseCached, value); }

        public bool IsUpdateProdExtraInfos { get => isUpdateProdExtraInfos; set => SetProperty(ref isUpdateProdExtraInfos, value); }

        public bool IsUpdateTiersExtraInfos { get => isUpdateTiersExtraInfos; set => SetProperty(ref isUpdateTiersExtraInfos, value); }

        /// <summary>
        /// AlwaysAskEntityReadOnly falls back to true and AlwaysAskForDeleteItem to false.
        /// </summary>
        public bool AlwaysAskEntityReadOnly { get => alwaysAskEntityReadOnly; set => SetProperty(ref alwaysAskEntityReadOnly, value); }

        public bool AlwaysAskForDeleteItem { get => alwaysAskForDeleteItem; set => SetProperty(ref alwaysAskForDeleteItem, value); }

        //V500
        public string RaisonSociale { get => raisonSociale; set => SetProperty(ref raisonSociale, value); }
        /// <summary>
        /// RaisonSociale and Line2 fall back to fixed, non-empty texts, while Adresse through
        /// Compte2 fall back to empty strings. A fresh install therefore shows two filled company
        /// lines.
        /// </summary>
        public string Line2 { get => line2; set => SetProperty(ref line2, value); }
        public string Adresse { get => adresse; set => SetProperty(ref adresse, value); }
        public string Tel { get => tel; set => SetProperty(ref tel, value); }
        public string Fax { get => fax; set => SetProperty(ref fax, value); }
        public string Email { get => email; set => SetProperty(ref email, value); }
        public string SiteWeb { get => siteWeb; set => SetProperty(ref siteWeb, value); }
        /// <summary>
        /// These identifier strings are stored verbatim, with no format or length check here.
        /// </summary>
        public string Nis { get => nis; set => SetProperty(ref nis, value); }
        public string IdFisc { get => idFisc; set => SetProperty(ref idFisc, value); }
        public string Nif { get => nif; set => SetProperty(ref nif, value); }
        public string Rc { get => rc; set => SetProperty(ref rc, value); }
        public string Ai { get => ai; set => SetProperty(ref ai, value); }
        public string Compte1 { get => compte1; set => SetProperty(ref compte1, value); }
        public string Compte2 { get => compte2; set => SetProperty(ref compte2, value); }

        /// <summary>
        /// With no stored value the seller id is 0 and the code and name are empty strings.
        /// </summary>
        public int VendeurId { get => vendeurId; set => SetProperty(ref vendeurId, value); }

        public string VendeurCode { get => vendeurCode; set => SetProperty(ref vendeurCode, value); }

        /// <summary>
        /// Saved under PrefsCryptedPwd in the V500 block of SaveAllSettings. The class stores the
        /// string as is and does not transform it.
        /// </summary>
        public string CryptedPwd { get => cryptedPwd; set => SetProperty(ref cryptedPwd, value); }

        /// <summary>
        /// Falls back to an empty string and is saved next to CryptedPwd.
        /// </summary>
        public string BddId
        {
            get => bddId;
            set => SetProperty(ref bddId, value);
        }

        public int DefaultModeId
        {
            get => defaultModeId;
            set => SetProperty(ref defaultModeId, value);
        }

        public int TransactDefaultModeId
        {
            get => transactDefaultModeId;
            set => SetProperty(ref transactDefaultModeId, value);
        }

        /// <summary>
        /// Falls back to 0. It is saved together with ZoomLevel.
        /// </summary>
        public int DefaultMapType { get => defaultMapType; set => SetProperty(ref defaultMapType, value); }

        /// <summary>
        /// Plain setter without notification. No load or save call in this class reads or writes
        /// this value, so it exists only in memory.
        /// </summary>
        public string LicenseContent { get => licenseContent; set => licenseContent = value; }
        /// <summary>
        /// Loaded from the key PrefsVendeurNom, not a key named after VendeurName.
        /// </summary>
        public string VendeurName { get => vendeurName; set => SetProperty(ref vendeurName, value); }
        /// <summary>
        /// Shares the fallback of 6 with the two creation piece types, but each is stored under its
        /// own key.
        /// </summary>
        public int TypePieceDefault { get => typePieceDefault; set => SetProperty(ref typePieceDefault, value); }


        /// <summary>
        /// Kept as a string with an empty fallback. Nothing here parses it as a date or checks its
        /// format.
        /// </summary>
        public string SynthLastUpdateData { get => synthLastUpdateData; set => SetProperty(ref synthLastUpdateData, value); }

        /// <summary>
        /// The permission flags below mostly fall back to false. The exceptions are the three
        /// CanCreate flags and CreateTransactDecWithoutTiers, which fall back to true.
        /// </summary>
        public bool AllowModifyInfosProds { get => allowModifyInfosProds; set => SetProperty(ref allowModifyInfosProds, value); }

        public bool AllowModifyInfosTiers { get => allowModifyInfosTiers; set => SetProperty(ref allowModifyInfosTiers, value); }

        public bool AllowModifySynchCmds { get => allowModifySynchCmds; set => SetProperty(ref allowModifySynchCmds, value); }
        /// <summary>
        /// Loads with its own current value as the fallback, unlike every other property here. That
        /// fallback is detailed where it is loaded.
        /// </summary>
        public bool ShowPmp { get => showPmp; set => SetProperty(ref showPmp, value); }
        public bool CanCreateSpecialPieces { get => canCreateSpecialPieces; set => SetProperty(ref canCreateSpecialPieces, value); }
        public bool CanCreateStockPieces { get => canCreateStockPieces; set => SetProperty(ref canCreateStockPieces, value); }
        public bool CanCreateFiscPieces { get => canCreateFiscPieces; set => SetProperty(ref canCreateFiscPieces, value); }

        /// <summary>
        /// AllowRemoveSynchCmds and AllowRemoveSynchEnttzFromQualatra are independent of
        /// AllowModifySynchCmds. Any combination can be stored.
        /// </summary>
        public bool AllowRemoveSynchCmds { get => allowRemoveSynchCmds; set => SetProperty(ref allowRemoveSynchCmds, value); }
        public bool AllowRemoveSynchEnttzFromQualatra { get => allowRemoveSynchEnttzFromQualatra; set => SetProperty(ref allowRemoveSynchEnttzFromQualatra, value); }

        public bool AllowModifyPrice { get => allowModifyPrice; set => SetProperty(ref allowModifyPrice, value); }

        public bool AllowModifyTiersPosition { get => allowModifyTiersPosition; set => SetProperty(ref allowModifyTiersPosition, value); }

        public bool AllowAddNewProduit { get => allowAddNewProduit; set => SetProperty(ref allowAddNewProduit, value); }

        public bool AllowAddNewTiers { get => allowAddNewTiers; set => SetProperty(ref allowAddNewTiers, value); }

        /// <summary>
        /// CmdMaskAsLivree and CmdMaskAsNonLivree are separate keys. Both can be true at once,
        /// since nothing here relates them.
        /// </summary>
        public bool CmdMaskAsLivree { get => cmdMaskAsLivree; set => SetProperty(ref cmdMaskAsLivree, value); }

        public bool CmdMaskAsNonLivree { get => cmdMaskAsNonLivree; set => SetProperty(ref cmdMaskAsNonLivree, value); }

        public bool EnableGestionMultiTarif { get => enableGestionMultiTarif; set => SetProperty(ref enableGestionMultiTarif, value); }

        public bool IsMarkItemsAsNotSent { get => isMarkItemsAsNotSent; set => SetProperty(ref isMarkItemsAsNotSent, value); }

        public bool CanEditAprovedEntities { get => canEditAprovedEntities; set => SetProperty(ref canEditAprovedEntities, value); }

        public bool RemoveApprovedChargDech { get => removeApprovedChargDech; set => SetProperty(ref removeApprovedChargDech, value); }

        public bool CreateTransactDecWithoutTiers { get => createTransactDecWithoutTiers; set => SetProperty(ref createTransactDecWithoutTiers, value); }

        /// <summary>
        /// An int with a fallback of 0. Nothing here restricts which ints are valid.
        /// </summary>
        public int PriceToLoad { get => priceToLoad; set => SetProperty(ref priceToLoad, value); }

        /// <summary>
        /// QaDisplayQtePad falls back to true and QaResetAfterCreatePiece to false.
        /// </summary>
        public bool QaDisplayQtePad { get => qaDisplayQtePad; set => SetProperty(ref qaDisplayQtePad, value); }
        public bool QaResetAfterCreatePiece { get => qaResetAfterCreatePiece; set => SetProperty(ref qaResetAfterCreatePiece, value); }

        /// <summary>
        /// DefaultAction falls back to 0 and DisplayActionsPage to true.
        /// </summary>
        public int DefaultAction { get => defaultAction; set => SetProperty(ref defaultAction, value); }

        public bool DisplayActionsPage { get => displayActionsPage; set => SetProperty(ref displayActionsPage, value); }

        /// <summary>
        /// Falls back to true and is written near the end of SaveAllSettings.
        /// </summary>
        public bool InitTransactMantantWithSolde { get => initTransactMantantWithSolde; set => SetProperty(ref initTransactMantantWithSolde, value); }

        /// <summary>
        /// The three quantity-pad flags all fall back to true.
        /// </summary>
        public bool PieceDisplayQtePadAfterInsert { get => pieceDisplayQtePadAfterInsert; set => SetProperty(ref pieceDisplayQtePadAfterInsert, value); }

        public bool InvDisplayQtePadAfterInsert { get => invDisplayQtePadAfterInsert; set => SetProperty(ref invDisplayQtePadAfterInsert, value); }

        public bool QaDisplayQtePadAfterSelect { get => qaDisplayQtePadAfterSelect; set => SetProperty(ref qaDisplayQtePadAfterSelect, value); }

        /// <summary>
        /// The four strings fall back to empty. Their keys are PrefsAppKey, PrefsUserId,
        /// PrefsAccessToken and PrefsRefreshToken, without a Dbx prefix.
        /// </summary>
        public string DbxAppKey { get => dbxAppKey; set => SetProperty(ref dbxAppKey, value); }
        public string DbxUserId { get => dbxUserId; set => SetProperty(ref dbxUserId, value); }
        public string DbxAccessToken { get => dbxAccessToken; set => SetProperty(ref dbxAccessToken, value); }
        public string DbxRefreshToken { get => dbxRefreshToken; set => SetProperty(ref dbxRefreshToken, value); }

        /// <summary>
        /// A double with a fallback of 0, written back with SetDouble.
        /// </summary>
        public double ZoomLevel
        {
            get => zoomLevel;
            set => SetProperty(ref zoomLevel, value);
        }

        #endregion

        #region Properties : implementation 

        /// <summary>
        /// Reads every setting from the preferences service. The second argument of each Get call
        /// is the value used when the key has never been stored, so a fresh install starts from
        /// these defaults. Each assignment goes through the property setter, so bound screens are
        /// notified of every value that differs from what was in memory.
        /// </summary>
        public void LoadAllSettings()
        {
            // Listeners run synchronously inside each setter. A handler that reads another setting
            // while loading is under way may still see that setting's old value, because
            // properties are assigned one at a time in this order.
            BackupBeforeImport = prefsService.
                GetBool(Constants.PrefsBackupBeforeImport, true);

            // DefaultTheme has a plain setter, so loading a different theme raises no
            // PropertyChanged. A bound view has to read the value again to notice it.
            DefaultTheme = prefsService.GetInt(Constants.PrefsAppTheme, 0);

            // Falls back to true when the key has never been stored.
            IsStockManagementEnabled = prefsService.
    GetBool(Constants.PrefsIsStockManagementEnabled, true);

            // Reads false on a fresh install.
            SecureSynch = prefsService.
               GetBool(Constants.PrefsSecureSynch, false);

            IsCodeClisRequired = prefsService.
               GetBool(Constants.PrefsIsCodeClisRequired, false);
            ShowHistoPrice = prefsService.
               GetBool(Constants.PrefsShowHistoPrice, false);

            // These four photo flags use plain setters, so this block updates memory without any
            // notification.
            ProdEditDisplayPhoto = prefsService.
    GetBool(Constants.PrefsProdEditDisplayPhoto, false);

            ProdInfosDisplayPhoto = prefsService.
                GetBool(Constants.PrefsProdInfosDisplayPhoto, false);

            InvDetDisplayPhoto = prefsService.
    GetBool(Constants.PrefsInvDetDisplayPhoto, false);

            PceDetDisplayPhoto = prefsService.
                GetBool(Constants.PrefsPceDetDisplayPhoto, false);

            // Falls back to true.
            DisplayPvs = prefsService.
                GetBool(Constants.PrefsDisplayPvs, true);

            // Falls back to true, while QaResetAfterCreatePiece, read next, falls back to false.
            QaDisplayQtePad = prefsService.
               GetBool(Constants.PrefsQaDisplayQtePad, true);

            QaResetAfterCreatePiece = prefsService.
               GetBool(Constants.PrefsQaResetAfterCreatePiece, false);

            // The listing styles all fall back to 0.
            ProduitListing = prefsService.GetInt(Constants.PrefsProdsViewStyle, 0);
            QaListing = prefsService.GetInt(Constants.PrefsQaViewStyle, 0);
            PceListing = prefsService.GetInt(Constants.PrefsPceViewStyle, 0);
            InvListing = prefsService.GetInt(Constants.PrefsInvViewStyle, 0);
            FdrListing = prefsService.GetInt(Constants.PrefsProdFdrViewStyle, 0);

            // The seller id, code and name are read here. SaveAllSettings does not write these
            // three keys, so they are stored elsewhere or keep their stored values.
            VendeurId = prefsService.
               GetInt(Constants.PrefsVendeurId, 0);

            // The code and name fall back to empty strings, while the id read above falls back to
            // 0.
            VendeurCode = prefsService.
               GetString(Constants.PrefsVendeurCode,
                   string.Empty);

            VendeurName = prefsService.
               GetString(Constants.PrefsVendeurNom,
                   string.Empty);

            // When nothing is stored, the internal-storage constant is used.
            DataStorage = prefsService.
                GetString(Constants.PrefsDataStorage,
                    Constants.StorageInternal);

            // An empty fallback, so an install without a stored server has Server equal to
            // string.Empty, not null.
            Server = prefsService.
               GetString(Constants.PrefsServer,
                   string.Empty);

            // With no stored value this falls back to 21, the well-known FTP control port.
            DefaultPort = prefsService.GetInt(
                Constants.PrefsDefaultPort, 21);

            // With no stored value this falls back to 5000. The unit is whatever the consumer of
            // Timeout applies.
            Timeout = prefsService.GetInt(
                Constants.PrefsTimeout, 5000);

            // UserName and Password both fall back to empty strings.
            UserName = prefsService.
                GetString(Constants.PrefsUserName,
                    string.Empty);

            Password = prefsService.
                GetString(Constants.PrefsPassword,
                    string.Empty);

            // Each remote directory falls back to its own default constant instead of an empty
            // string.
            RemoteDirectoryConfigsPath = prefsService.
               GetString(Constants.PrefsRemoteDirectoryConfigsPath,
                   Constants.DefaultRemoteDirectoryConfigs);

            // Import and export paths each fall back to their own constant.
            RemoteDirectoryImportPath = prefsService.
              GetString(Constants.PrefsRemoteDirectoryImportPath,
                  Constants.DefaultRemoteDirectoryImport);

            RemoteDirectoryExportPath = prefsService.GetString(
                Constants.PrefsRemoteDirectoryExportPath,
                Constants.DefaultRemoteDirectoryExport);

            // The photo path falls back to its own constant.
            RemoteDirectoryPhotoPath = prefsService.GetString(
                Constants.PrefsRemoteDirectoryPhotoPath,
                Constants.DefaultRemoteDirectoryPhoto);

            // The footers read back as empty strings until someone saves text into them.
            Footer1 = prefsService.
               GetString(Constants.PrefsFooter1,
                   string.Empty);

            Footer2 = prefsService.
               GetString(Constants.PrefsFooter2,
                   string.Empty);

            Footer3 = prefsService.
               GetString(Constants.PrefsFooter3,
                   string.Empty);

            // Falls back to false.
            AlwaysPrintInUppercase = prefsService.
    GetBool(Constants.PrefsAlwaysPrintInUppercase, false);

            PromotionEnabled = prefsService.
GetBool(Constants.PrefsPromotionEnabled, false);

            // Falls back to true, unlike AlwaysPrintInUppercase and PromotionEnabled.
            RemoveDiacritics = prefsService.
    GetBool(Constants.PrefsRemoveDiacritics, true);

            AlwaysPrintQteWithDecPoint = prefsService.
GetBool(Constants.PrefsAlwaysPrintQteWithDecPoint, false);

            // The last three print flags, PrintTotals, PrintHeader and ShowTotalUv, fall back to
            // true.
            PrintTotals = prefsService.
    GetBool(Constants.PrefsPrintTotals, true);

            PrintHeader = prefsService.
GetBool(Constants.PrefsPrintHeader, true);

            ShowTotalUv = prefsService.
GetBool(Constants.PrefsShowTotalUv, true);

            // An empty fallback, so no printer address is set on a fresh install.
            PrinterIpAddress = prefsService.
               GetString(Constants.PrefsPrinterIpAddress,
                   string.Empty);

            // With no stored value this falls back to 9100, the usual raw network printing port.
            PrinterPort = prefsService.
                GetInt(Constants.PrefsPrinterPort, 9100);


            // Falls back to false.
            IsPhotoDataCompressed = prefsService.GetBool(
    Constants.PrefsIsPhotoDataCompressed, false);

            // Photo size and compression quality both fall back to 100, and the image format falls
            // back to 1. Nothing here clamps these values to a range.
            CustomPhotoSize = prefsService.GetInt(
                Constants.PrefsCustomPhotoSize, 100);

            // The image format falls back to 1, not 0.
            ImageFormat = prefsService.GetInt(
                Constants.PrefsImageFormat, 1);

            // Falls back to 100, the same number as CustomPhotoSize.
            PhotoCompressionQuality = prefsService.
                GetInt(Constants.PrefsPhotoCompressionQuality, 100);

            // Stored as decimal so the rate keeps exact decimal digits. The fallbacks are a rate
            // of 1.0 and a ceiling of 2500.0.
            TauxTimbre = prefsService.GetDecimal(Constants.PrefsTauxTimbre, 1.0M);

            // GetDecimal keeps the ceiling as a decimal value. Its scale does not matter for
            // change detection, as 2500.0M equals 2500M.
            MaxValueTimbre = prefsService.GetDecimal(Constants.PrefsMaxValueTimbre, 2500.0M);

            // Falls back to true.
            AlwaysMinimizeGeneratedJsonFile = prefsService.
GetBool(Constants.PrefsAlwaysMinimizeGeneratedJsonFile, true);

            // Animation and focus fall back to false, while both extended-search flags fall back
            // to true.
            UseAnimation = prefsService.GetBool(Constants.PrefsUseAnimation, false);
            UseFocus = prefsService.GetBool(Constants.PrefsUseFocus, false);
            TiersExtendSearchOtherFields = prefsService.GetBool(Constants.PrefsTiersExtendSearchOtherFields, true);
            ProdsExtendSearchOtherFields = prefsService.GetBool(Constants.PrefsProdsExtendSearchOtherFields, true);
            
            // IsSearchByCodeSuppProduitEnabled is the one search flag in this block that falls
            // back to false.
            IsSearchByCodeProduitEnabled = prefsService.GetBool(Constants.PrefsIsSearchByCodeProduitEnabled, true);
            IsSearchByCodeSuppProduitEnabled = prefsService.GetBool(Constants.PrefsIsSearchByCodeSuppProduitEnabled, false);
            IsSearchByCodeColisIncluded = prefsService.GetBool(Constants.PrefsIsSearchByCodeColisIncluded, true);   
            IsSearchByRefProduitEnabled = prefsService.GetBool(Constants.PrefsIsSearchByRefProduitEnabled, true);
            IsSearchByBcProduitEnabled = prefsService.GetBool(Constants.PrefsIsSearchByBcProduitEnabled, true);
            IsSearchByDesignProduitEnabled = prefsService.GetBool(Constants.PrefsIsSearchByDesignProduitEnabled, true);
            IsSearchByCodeTiersIncluded = prefsService.GetBool(Constants.PrefsIsSearchByCodeTiersIncluded, true);
            IsSearchByNomTiersIncluded = prefsService.GetBool(Constants.PrefsIsSearchByNomTiersIncluded, true);
            // Both quantity options fall back to 0.
            PieceOptQte = prefsService.GetInt(Constants.PrefsPieceQteOption, 0);
            InvQteOption = prefsService.GetInt(Constants.PrefsInvQteOption, 0);


            //Saisie                                      
            AlwaysShowInvDetailEditPage = prefsService.GetBool(Constants.PrefsAlwaysShowInvDetailEditPage, false);
            // Of the four entry-screen flags, only AlwaysDisplayAddOptionsPiece falls back to
            // true.
            AlwaysDisplayAddOptionsInv = prefsService.GetBool(Constants.PrefsAlwaysDisplayAddOptionsInv, false);
            AlwaysShowPieceDetailEditPage = prefsService.GetBool(Constants.PrefsAlwaysShowPieceDetailEditPage, false);
            AlwaysDisplayAddOptionsPiece = prefsService.GetBool(Constants.PrefsAlwaysDisplayAddOptionsPiece, true);
            // The three quantity-pad flags fall back to true.
            PieceDisplayQtePadAfterInsert = prefsService.GetBool(Constants.PrefsPieceDisplayQtePadAfterInsert, true);
            InvDisplayQtePadAfterInsert = prefsService.GetBool(Constants.PrefsInvDisplayQtePadAfterInsert, true);
            QaDisplayQtePadAfterSelect = prefsService.GetBool(Constants.PrefsQaDisplayQtePadAfterSelect, true);
            //Dropbox 

            DbxAppKey = prefsService.GetString(Constants.PrefsAppKey, string.Empty);
            // Each string falls back to empty, so an install with no stored values has empty
            // strings here, not nulls.
            DbxUserId = prefsService.GetString(Constants.PrefsUserId, string.Empty);
            DbxAccessToken = prefsService.GetString(Constants.PrefsAccessToken, string.Empty);
            DbxRefreshToken = prefsService.GetString(Constants.PrefsRefreshToken, string.Empty);

            // The three ask-for-type flags fall back to true, and AutoFillPiece to false.
            AlwaysAskForPieceType = prefsService.GetBool(Constants.PrefsAlwaysAskForPieceType, true);
            VisteAskForTypeTiers = prefsService.GetBool(Constants.PrefsVisteAskForTypeTiers, true);
            FastCreateAskPieceType = prefsService.GetBool(Constants.PrefsFastCreateAskPieceType, true);
            AutoFillPiece = prefsService.GetBool(Constants.PrefsAutoFillPiece, false);
            // Falls back to true, while AutoFillPieceAllType falls back to false.
            AlwaysShowDispoInfos= prefsService.GetBool(Constants.PrefsAlwaysShowDispoInfos, true);
            AutoFillPieceAllType = prefsService.GetBool(Constants.PrefsAutoFillPieceAllType, false);
            UseQteColisIfProduitGereParColis = prefsService.GetBool(Constants.PrefsUseQteColisIfProduitGereParColis, true);
            // The four keyword and advanced-search flags all fall back to true.
            SearckByKw = prefsService.GetBool(Constants.PrefsPerformSearckByKw, true);
            DispAdvSrch=prefsService.GetBool(Constants.PrefsDispAdvSrch, true);
            TiersSearckByKw = prefsService.GetBool(Constants.PrefsTiersPerformSearckByKw, true);
            TiersDispAdvSrch = prefsService.GetBool(Constants.PrefsTiersDispAdvSrch, true);
            // Falls back to false.
            IsTrafficEnabled =prefsService.GetBool(Constants.PrefsIsTrafficEnabled, false);
            // Move falls back to true and remove to false; the two values are independent.
            MoveImportedData = prefsService.GetBool(Constants.PrefsMoveImportedData, true);
            RemoveImportedData = prefsService.GetBool(Constants.PrefsRemoveImportedData, false);
            
            // The location checks are stored under the Perm keys, not Prefs keys. Both sides use
            // the same key, so renaming a constant affects load and save together.
            PieceStockCheckProximite = prefsService.GetBool(Constants.PermPieceStockCheckProximite ,false);
            // Each location flag in this block falls back to false.
            PieceStockSaveCurrentLocation = prefsService.GetBool(Constants.PermPieceStockSaveCurrentLocation ,false);

            PieceNonStockCheckProximite = prefsService.GetBool(Constants.PermPieceNonStockCheckProximite, false);
            PieceNonStockSaveCurrentLocation = prefsService.GetBool(Constants.PermPieceNonStockSaveCurrentLocation, false);

            VisiteCheckProximite= prefsService.GetBool(Constants.PermVisiteCheckProximite, false);
            VisiteSaveCurrentLocation= prefsService.GetBool(Constants.PermVisiteSaveCurrentLocation, false);

            TransactCheckProximite = prefsService.GetBool(Constants.PermTransactCheckProximite, false);
            TransactSaveCurrentLocation = prefsService.GetBool(Constants.PermTransactSaveCurrentLocation, false);

            // IsUseCached reads a Prefs key and the two update flags read Perm keys. All three
            // fall back to true.
            IsUseCached  = prefsService.GetBool(Constants.PrefsIsUseCached ,true);
            IsUpdateProdExtraInfos  = prefsService.GetBool(Constants.PermIsUpdateProdExtraInfos ,true);
            IsUpdateTiersExtraInfos = prefsService.GetBool(Constants.PermIsUpdateTiersExtraInfos ,true);
            // AlwaysAskEntityReadOnly falls back to true and AlwaysAskForDeleteItem to false.
            AlwaysAskEntityReadOnly = prefsService.GetBool(Constants.PrefsAlwaysAskEntityReadOnly ,true);
            AlwaysAskForDeleteItem = prefsService.GetBool(Constants.PrefsAlwaysAskForDeleteItem ,false);

            // With no stored values, the tolerated distance falls back to 100, the position
            // timeout to 10 and the desired accuracy to 100. The units are set by the location
            // code that reads them.
            ToleratedDistance = prefsService.GetDouble(Constants.PrefsToleratedDistance, 100);
            TimeoutGetCurrentPosition = prefsService.GetDouble(Constants.PrefsTimeoutGetCurrentPosition, 10);
            DesiredAccuracy = prefsService.GetDouble(Constants.PrefsDesiredAccuracy, 100);
            // A fallback of 0 is kept as is. No range check is applied here.
            SearchMaxDistance = prefsService.GetInt(Constants.PrefsSearchMaxDistance, 0);

            //V500
            RaisonSociale = prefsService.GetString(Constants.PrefsRaisonSociale, "La Calnevio Private Company ");
            // Line2 falls back to a fixed label, while the contact and identifier fields from
            // Adresse to Compte2 fall back to empty strings.
            Line2 = prefsService.GetString(Constants.PrefsLine2, "Service Commercial");
            Adresse = prefsService.GetString(Constants.PrefsAdresse, string.Empty);
            Tel = prefsService.GetString(Constants.PrefsTel, string.Empty);
            Fax = prefsService.GetString(Constants.PrefsFax, string.Empty);
            Email = prefsService.GetString(Constants.PrefsEmail, string.Empty);
            SiteWeb = prefsService.GetString(Constants.PrefsSiteWeb, string.Empty);
            Nis = prefsService.GetString(Constants.PrefsNis, string.Empty);
            IdFisc = prefsService.GetString(Constants.PrefsIdFisc, string.Empty);
            Nif = prefsService.GetString(Constants.PrefsNif, string.Empty);
            Rc = prefsService.GetString(Constants.PrefsRc, string.Empty);
            Ai = prefsService.GetString(Constants.PrefsAi, string.Empty);
            Compte1 = prefsService.GetString(Constants.PrefsCompte1, string.Empty);
            Compte2 = prefsService.GetString(Constants.PrefsCompte2, string.Empty);
            // The reports and syntheses paths also fall back to their default constants.
            RemoteDirectoryReportsPath = prefsService.
               GetString(Constants.PrefsRemoteDirectoryReportsPath,
                Constants.DefaultRemoteDirectoryReports);
            // Falls back to its default constant.
            RemoteDirectorySynthesesPath = prefsService.
               GetString(Constants.PrefsRemoteDirectorySynthesesPath,
                Constants.DefaultRemoteDirectorySyntheses);

            // The fallback is a constant, not an empty string, so a fresh install already has a
            // value here.
            CryptedPwd = prefsService.
               GetString(Constants.PrefsCryptedPwd,
                   Constants.DefaultCryptedPwd);

            // Falls back to an empty string.
            BddId = prefsService.GetString(
                Constants.PrefsBddId,
               string.Empty);


            // Both payment-mode ids fall back to 1, not 0.
            DefaultModeId = prefsService.GetInt(
               Constants.PrefsDefaultModeId, 1);

            // Falls back to 1, like DefaultModeId.
            TransactDefaultModeId = prefsService.GetInt(
               Constants.PrefsTransactDefaultModeId, 1);

            // Falls back to 0.
            DefaultMapType = prefsService.GetInt(Constants.PrefsDefaultMapType, 0);

            // A zoom level of 0 is what the map receives when nothing was ever stored.
            ZoomLevel = prefsService.GetDouble(Constants.PrefsZoomLevel, 0d);

            // The default piece type is 6, the same fallback used for PieceCreatePieceDefType and
            // QuickAddCreatePieceDefType further down.
            TypePieceDefault = prefsService.GetInt(Constants.PrefsTypePieceDefault, 6);

            // Falls back to an empty string.
            SynthLastUpdateData = prefsService.GetString(Constants.PrefsSynthLastUpdateData, string.Empty);

            // Falls back to 0.
            LastTabName= prefsService.GetInt(Constants.PrefsLastTabName, 0);

            // Falls back to true.
            DisplayPrintParams = prefsService.GetBool(Constants.PrefsDisplayPrintParams, true);

            // Every default model id falls back to an empty string, meaning none is chosen.
            DefaultEtalageModelId = prefsService.GetString(Constants.PrefsDefaultEtalageModelId, string.Empty);
            DefaultPieceModelId = prefsService.GetString(Constants.PrefsDefaultPieceModelId, string.Empty);
            DefaultPieceHtmlModelId = prefsService.GetString(Constants.PrefsDefaultPieceHtmlModelId, string.Empty);
            DefaultTransactModelId = prefsService.GetString(Constants.PrefsDefaultTransactModelId, string.Empty);
            DefaultTransactHtmlModelId = prefsService.GetString(Constants.PrefsDefaultTransactHtmlModelId, string.Empty);
            DefaultChrgModelId = prefsService.GetString(Constants.PrefsDefaultChrgModelId, string.Empty);
            DefaultCodeBarreModelId = prefsService.GetString(Constants.PrefsDefaultCodeBarreModelId, string.Empty);

            // The fallback is -1 rather than 0, so "never chosen" can be told apart from the first
            // printer type value.
            PrinterType = prefsService.GetInt(
                Constants.PrefsPrinterType, -1);
            // Falls back to an empty string.
            BluetoothDeviceAddress = prefsService.
               GetString(Constants.PrefsBluetoothDeviceAddress,
                   string.Empty);

            // The fallback here is the property's own current value, not a constant. When the key
            // is missing, ShowPmp keeps whatever it holds, which is false on the first load after
            // construction. Reloading leaves a value set in memory unchanged.
            ShowPmp = prefsService.GetBool(Constants.PermShowPmp, ShowPmp);
            //V569
            PieceCreatePieceDefType = prefsService.GetInt(
                Constants.PrefsPieceCreatePieceDefType, 6);

            // Falls back to 6, matching PieceCreatePieceDefType.
            QuickAddCreatePieceDefType = prefsService.GetInt(
                Constants.PrefsQuickAddCreatePieceDefType, 6);
            //V569 END

            PriceToLoad = prefsService.GetInt(Constants.PrefsPriceToLoad, 0);

            // DefaultAction falls back to 0 and DisplayActionsPage to true.
            DefaultAction = prefsService.GetInt(
               Constants.PrefsDefaultAction, 0);

            DisplayActionsPage = prefsService.GetBool(Constants.PrefsDisplayActionsPage, true);

            // The three creation permissions default to true, while most other permissions below
            // default to false. On a fresh install the seller can therefore create these pieces
            // but cannot change prices or add products.
            CanCreateSpecialPieces = prefsService.GetBool(Constants.PermCanCreateSpecialPieces, true);
            // These two fall back to true, like CanCreateSpecialPieces.
            CanCreateStockPieces = prefsService.GetBool(Constants.PermCanCreateStockPieces, true);
            CanCreateFiscPieces = prefsService.GetBool(Constants.PermCanCreateFiscPieces, true);

            // From here to RemoveApprovedChargDech every permission falls back to false.
            AllowModifyInfosProds = prefsService.GetBool(Constants.PermAllowModifyInfosProds, false);
            AllowModifyInfosTiers = prefsService.GetBool(Constants.PermAllowModifyInfosTiers, false);
            AllowModifySynchCmds = prefsService.GetBool(Constants.PermAllowModifySynchCmds, false);
            AllowRemoveSynchCmds = prefsService.GetBool(Constants.PermAllowRemoveSynchCmds, false);
            AllowRemoveSynchEnttzFromQualatra = prefsService.GetBool(Constants.PermAllowRemoveSynchEnttzFromQualatra, false);
            AllowModifyPrice = prefsService.GetBool(Constants.PermAllowModifyPrice, false);
            AllowModifyTiersPosition = prefsService.GetBool(Constants.PermAllowModifyTiersPosition, false);
            AllowAddNewProduit = prefsService.GetBool(Constants.PermAllowAddNewProduit, false);
            AllowAddNewTiers = prefsService.GetBool(Constants.PermAllowAddNewTiers, false);
            CmdMaskAsLivree = prefsService.GetBool(Constants.PermCmdMaskAsLivree, false);
            CmdMaskAsNonLivree = prefsService.GetBool(Constants.PermCmdMaskAsNonLivree, false);
            EnableGestionMultiTarif = prefsService.GetBool(Constants.PermEnableGestionMultiTarif, false);
            IsMarkItemsAsNotSent = prefsService.GetBool(Constants.PermIsMarkItemsAsNotSent, false);
            CanEditAprovedEntities = prefsService.GetBool(Constants.PermCanEditAprovedEntities, false);
            RemoveApprovedChargDech = prefsService.GetBool(Constants.PermRemoveApprovedChargDech, false);
            // This is the only permission in this block whose fallback is true.
            CreateTransactDecWithoutTiers = prefsService.GetBool(Constants.PermCreateTransactDecWithoutTiers, true);
            // Falls back to false, unlike InitTransactMantantWithSolde, which falls back to true.
            CmdsComptabilserVersements = prefsService.GetBool(Constants.PrefsCmdsComptabilserVersements, false);
            
            InitTransactMantantWithSolde = prefsService.GetBool(Constants.PrefsInitTransactMantantWithSolde, true);

            // LicActivated has a plain setter, so the loaded value raises no PropertyChanged.
            LicActivated = prefsService.GetBool(Constants.PrefsLicActivated, false);
        }

        /// <summary>
        /// Writes every persisted setting back through the preferences service, one key per
        /// property. The Set calls can come in any order because each key is independent.
        /// Checkpoint comes last so it covers all the writes before it.
        /// </summary>
        public void SaveAllSettings()
        {
            // Values are written exactly as memory holds them. Setters are not involved, so no
            // PropertyChanged fires during a save.
            prefsService.SetInt(Constants.PrefsAppTheme, DefaultTheme);
            // IsStockManagementEnabled and SecureSynch are written early. Their position does not
            // affect the stored result.
            prefsService.SetBool(Constants.PrefsIsStockManagementEnabled, IsStockManagementEnabled);
            prefsService.SetBool(Constants.PrefsSecureSynch, SecureSynch);
            // Every key read in LoadAllSettings should have a matching Set call here. A property
            // that is loaded but not saved reverts to its stored or default value on the next
            // load.
            prefsService.SetBool(Constants.PrefsBackupBeforeImport, BackupBeforeImport);
            prefsService.SetBool(Constants.PrefsIsCodeClisRequired, IsCodeClisRequired);
            prefsService.SetBool(Constants.PrefsShowHistoPrice, ShowHistoPrice);
            prefsService.SetBool(Constants.PrefsDisplayPrintParams, DisplayPrintParams);
            // Both creation piece types are written here, far from where they are loaded, which is
            // harmless because keys are independent.
            prefsService.SetInt(Constants.PrefsPieceCreatePieceDefType, PieceCreatePieceDefType);
            prefsService.SetInt(Constants.PrefsQuickAddCreatePieceDefType, QuickAddCreatePieceDefType);
            prefsService.SetBool(Constants.PrefsDisplayPvs, DisplayPvs);
            // The storage choice is stored in lower case, and the null-conditional keeps a null
            // value null instead of throwing. Anything that compares it against storage constants
            // after a reload sees the lower-case form.
            prefsService.SetString(Constants.PrefsDataStorage, DataStorage?.ToLower());
            // Server, port, timeout and credentials are written as they stand, with no validation.
            prefsService.SetString(Constants.PrefsServer, Server);
            prefsService.SetInt(Constants.PrefsDefaultPort, DefaultPort);
            prefsService.SetInt(Constants.PrefsTimeout, Timeout);
            prefsService.SetString(Constants.PrefsUserName, UserName);
            prefsService.SetString(Constants.PrefsPassword, Password);
            // The first four remote directory paths are written together. The reports and
            // syntheses paths follow later, in the V500 block.
            prefsService.SetString(Constants.PrefsRemoteDirectoryConfigsPath, RemoteDirectoryConfigsPath);
            prefsService.SetString(Constants.PrefsRemoteDirectoryImportPath, RemoteDirectoryImportPath);
            prefsService.SetString(Constants.PrefsRemoteDirectoryExportPath, RemoteDirectoryExportPath);
            prefsService.SetString(Constants.PrefsRemoteDirectoryPhotoPath, RemoteDirectoryPhotoPath);
            // The footer strings go back under their own keys.
            prefsService.SetString(Constants.PrefsFooter1, Footer1);
            prefsService.SetString(Constants.PrefsFooter2, Footer2);
            prefsService.SetString(Constants.PrefsFooter3, Footer3);
            // The printing flags follow the same order as in LoadAllSettings.
            prefsService.SetBool(Constants.PrefsAlwaysPrintInUppercase, AlwaysPrintInUppercase);
            prefsService.SetBool(Constants.PrefsPromotionEnabled, PromotionEnabled);
            prefsService.SetBool(Constants.PrefsRemoveDiacritics, RemoveDiacritics);
            prefsService.SetBool(Constants.PrefsAlwaysPrintQteWithDecPoint, AlwaysPrintQteWithDecPoint);
            prefsService.SetBool(Constants.PrefsPrintTotals, PrintTotals);
            prefsService.SetBool(Constants.PrefsPrintHeader, PrintHeader);
            prefsService.SetBool(Constants.PrefsShowTotalUv, ShowTotalUv);
            // The printer address and port are written here. PrinterType is written much later,
            // near the model ids.
            prefsService.SetString(Constants.PrefsPrinterIpAddress, PrinterIpAddress);
            prefsService.SetInt(Constants.PrefsPrinterPort, PrinterPort);
            // The photo settings are written as ints and a bool, unclamped.
            prefsService.SetBool(Constants.PrefsIsPhotoDataCompressed, IsPhotoDataCompressed);
            prefsService.SetInt(Constants.PrefsCustomPhotoSize, CustomPhotoSize);
            prefsService.SetInt(Constants.PrefsImageFormat, ImageFormat);
            prefsService.SetInt(Constants.PrefsPhotoCompressionQuality, PhotoCompressionQuality);

            // These are written with SetDecimal to match the GetDecimal reads in LoadAllSettings.
            // Switching either side to double would change the stored form.
            prefsService.SetDecimal(Constants.PrefsTauxTimbre, TauxTimbre);
            prefsService.SetDecimal(Constants.PrefsMaxValueTimbre, MaxValueTimbre);

            // Written after the decimal values.
            prefsService.SetBool(Constants.PrefsAlwaysMinimizeGeneratedJsonFile, AlwaysMinimizeGeneratedJsonFile);

            // The UI and search flags follow, matching the load order.
            prefsService.SetBool(Constants.PrefsUseAnimation, UseAnimation);
            prefsService.SetBool(Constants.PrefsUseFocus, UseFocus);
            prefsService.SetBool(Constants.PrefsTiersExtendSearchOtherFields, TiersExtendSearchOtherFields);
            prefsService.SetBool(Constants.PrefsProdsExtendSearchOtherFields, ProdsExtendSearchOtherFields);
            prefsService.SetBool(Constants.PrefsIsSearchByCodeProduitEnabled, IsSearchByCodeProduitEnabled);
            prefsService.SetBool(Constants.PrefsIsSearchByCodeSuppProduitEnabled, IsSearchByCodeSuppProduitEnabled);
            prefsService.SetBool(Constants.PrefsIsSearchByCodeColisIncluded, IsSearchByCodeColisIncluded);
            prefsService.SetBool(Constants.PrefsIsSearchByRefProduitEnabled, IsSearchByRefProduitEnabled);
            prefsService.SetBool(Constants.PrefsIsSearchByBcProduitEnabled, IsSearchByBcProduitEnabled);
            prefsService.SetBool(Constants.PrefsIsSearchByDesignProduitEnabled, IsSearchByDesignProduitEnabled);
            prefsService.SetBool(Constants.PrefsIsSearchByCodeTiersIncluded, IsSearchByCodeTiersIncluded);
            prefsService.SetBool(Constants.PrefsIsSearchByNomTiersIncluded, IsSearchByNomTiersIncluded);
            // PieceOptQte goes under PrefsPieceQteOption, the same key it is read from.
            prefsService.SetInt(Constants.PrefsPieceQteOption, PieceOptQte);
            prefsService.SetInt(Constants.PrefsInvQteOption, InvQteOption);


            //Saisie
            prefsService.SetBool(Constants.PrefsAlwaysShowInvDetailEditPage, AlwaysShowInvDetailEditPage);
            // The entry-screen flags are written with their own keys.
            prefsService.SetBool(Constants.PrefsAlwaysDisplayAddOptionsInv, AlwaysDisplayAddOptionsInv);
            prefsService.SetBool(Constants.PrefsAlwaysShowPieceDetailEditPage, AlwaysShowPieceDetailEditPage);
            prefsService.SetBool(Constants.PrefsAlwaysDisplayAddOptionsPiece, AlwaysDisplayAddOptionsPiece);
            prefsService.SetBool(Constants.PrefsPieceDisplayQtePadAfterInsert, PieceDisplayQtePadAfterInsert);
            prefsService.SetBool(Constants.PrefsInvDisplayQtePadAfterInsert, InvDisplayQtePadAfterInsert);
            prefsService.SetBool(Constants.PrefsQaDisplayQtePadAfterSelect, QaDisplayQtePadAfterSelect);
            //Dropbox 
            prefsService.SetString(Constants.PrefsAppKey, DbxAppKey);
            // The access token, refresh token and user id are written in a different order than
            // they are read. This makes no difference to the stored values.
            prefsService.SetString(Constants.PrefsAccessToken, DbxAccessToken);
            prefsService.SetString(Constants.PrefsRefreshToken, DbxRefreshToken);
            prefsService.SetString(Constants.PrefsUserId, DbxUserId);



            // The ask-for-type and auto-fill flags are written here.
            prefsService.SetBool(Constants.PrefsAlwaysAskForPieceType, AlwaysAskForPieceType);
            prefsService.SetBool(Constants.PrefsVisteAskForTypeTiers, VisteAskForTypeTiers);
            prefsService.SetBool(Constants.PrefsFastCreateAskPieceType, FastCreateAskPieceType);
            prefsService.SetBool(Constants.PrefsAutoFillPiece, AutoFillPiece);
            prefsService.SetBool(Constants.PrefsAlwaysShowDispoInfos, AlwaysShowDispoInfos);
            prefsService.SetBool(Constants.PrefsAutoFillPieceAllType, AutoFillPieceAllType);
            prefsService.SetBool(Constants.PrefsUseQteColisIfProduitGereParColis, UseQteColisIfProduitGereParColis);

            // The keyword and advanced-search flags use the same Perform-prefixed keys as the
            // load.
            prefsService.SetBool(Constants.PrefsPerformSearckByKw, SearckByKw);
            prefsService.SetBool(Constants.PrefsDispAdvSrch, DispAdvSrch);

            prefsService.SetBool(Constants.PrefsTiersPerformSearckByKw, TiersSearckByKw);
            prefsService.SetBool(Constants.PrefsTiersDispAdvSrch, TiersDispAdvSrch);
            
            // The traffic flag and both imported-data flags are written together.
            prefsService.SetBool(Constants.PrefsIsTrafficEnabled, IsTrafficEnabled);
            prefsService.SetBool(Constants.PrefsMoveImportedData, MoveImportedData);
            prefsService.SetBool(Constants.PrefsRemoveImportedData, RemoveImportedData);
           
            // Each location flag is written under its Perm key.
            prefsService.SetBool(Constants.PermPieceStockCheckProximite, PieceStockCheckProximite);
            prefsService.SetBool(Constants.PermPieceStockSaveCurrentLocation, PieceStockSaveCurrentLocation);

            prefsService.SetBool(Constants.PermPieceNonStockCheckProximite, PieceNonStockCheckProximite);
            prefsService.SetBool(Constants.PermPieceNonStockSaveCurrentLocation, PieceNonStockSaveCurrentLocation);
            prefsService.SetBool(Constants.PermVisiteCheckProximite, VisiteCheckProximite);
            prefsService.SetBool(Constants.PermVisiteSaveCurrentLocation, VisiteSaveCurrentLocation);

            prefsService.SetBool(Constants.PermTransactCheckProximite, TransactCheckProximite);
            prefsService.SetBool(Constants.PermTransactSaveCurrentLocation, TransactSaveCurrentLocation);

            // This mix of Prefs and Perm keys mirrors the load exactly.
            prefsService.SetBool(Constants.PrefsIsUseCached , IsUseCached);
            prefsService.SetBool(Constants.PermIsUpdateProdExtraInfos , IsUpdateProdExtraInfos);
            prefsService.SetBool(Constants.PermIsUpdateTiersExtraInfos , IsUpdateTiersExtraInfos);
            prefsService.SetBool(Constants.PrefsAlwaysAskEntityReadOnly , AlwaysAskEntityReadOnly);
            prefsService.SetBool(Constants.PrefsAlwaysAskForDeleteItem , AlwaysAskForDeleteItem);

            // The three location doubles go through SetDouble, and SearchMaxDistance through
            // SetInt, matching their Get calls.
            prefsService.SetDouble(Constants.PrefsToleratedDistance, ToleratedDistance);
            prefsService.SetDouble(Constants.PrefsTimeoutGetCurrentPosition, TimeoutGetCurrentPosition);
            prefsService.SetDouble(Constants.PrefsDesiredAccuracy, DesiredAccuracy);
            prefsService.SetInt(Constants.PrefsSearchMaxDistance, SearchMaxDistance);

            //V500
            prefsService.SetString(Constants.PrefsRaisonSociale, RaisonSociale);
            // The company lines and identifiers are written as plain strings.
            prefsService.SetString(Constants.PrefsLine2, Line2);
            prefsService.SetString(Constants.PrefsAdresse, Adresse);
            prefsService.SetString(Constants.PrefsTel, Tel);
            prefsService.SetString(Constants.PrefsFax, Fax);
            prefsService.SetString(Constants.PrefsEmail, Email);
            prefsService.SetString(Constants.PrefsSiteWeb, SiteWeb);
            prefsService.SetString(Constants.PrefsNis, Nis);
            prefsService.SetString(Constants.PrefsIdFisc, IdFisc);
            prefsService.SetString(Constants.PrefsNif, Nif);
            prefsService.SetString(Constants.PrefsRc, Rc);
            prefsService.SetString(Constants.PrefsAi, Ai);
            prefsService.SetString(Constants.PrefsCompte1, Compte1);
            prefsService.SetString(Constants.PrefsCompte2, Compte2);
            // Reports and syntheses paths, CryptedPwd and BddId are written next to the company
            // fields.
            prefsService.SetString(Constants.PrefsRemoteDirectoryReportsPath, RemoteDirectoryReportsPath);
            prefsService.SetString(Constants.PrefsRemoteDirectorySynthesesPath, RemoteDirectorySynthesesPath);
            prefsService.SetString(Constants.PrefsCryptedPwd, CryptedPwd);
            prefsService.SetString(Constants.PrefsBddId, BddId);
            // Both mode ids are written as ints.
            prefsService.SetInt(Constants.PrefsDefaultModeId, DefaultModeId);
            prefsService.SetInt(Constants.PrefsTransactDefaultModeId, TransactDefaultModeId);
            // The map type and zoom level are written together.
            prefsService.SetInt(Constants.PrefsDefaultMapType, DefaultMapType);
            prefsService.SetDouble(Constants.PrefsZoomLevel, ZoomLevel);
            // The default piece type and the synthesis string are written here.
            prefsService.SetInt(Constants.PrefsTypePieceDefault, TypePieceDefault);
            prefsService.SetString(Constants.PrefsSynthLastUpdateData, SynthLastUpdateData);


            // Each permission written here is reloaded under the same Perm key in LoadAllSettings.
            prefsService.SetBool(Constants.PermAllowModifyInfosProds, AllowModifyInfosProds);
            // The permissions are written in a different order than they are loaded, including
            // ShowPmp, which sits between them. Since every key is independent, the result is the
            // same.
            prefsService.SetBool(Constants.PermAllowModifyInfosTiers, AllowModifyInfosTiers);
            prefsService.SetBool(Constants.PermAllowModifySynchCmds, AllowModifySynchCmds);
            prefsService.SetBool(Constants.PermAllowRemoveSynchEnttzFromQualatra, AllowRemoveSynchEnttzFromQualatra);
            prefsService.SetBool(Constants.PermShowPmp, ShowPmp);
            prefsService.SetBool(Constants.PermCanCreateSpecialPieces, CanCreateSpecialPieces);
            prefsService.SetBool(Constants.PermCanCreateStockPieces, CanCreateStockPieces);
            prefsService.SetBool(Constants.PermCanCreateFiscPieces, CanCreateFiscPieces);
            prefsService.SetBool(Constants.PermAllowRemoveSynchCmds, AllowRemoveSynchCmds);
            prefsService.SetBool(Constants.PermAllowModifyPrice, AllowModifyPrice);
            prefsService.SetBool(Constants.PermAllowModifyTiersPosition, AllowModifyTiersPosition);
            prefsService.SetBool(Constants.PermAllowAddNewProduit, AllowAddNewProduit);
            prefsService.SetBool(Constants.PermAllowAddNewTiers, AllowAddNewTiers);
            prefsService.SetBool(Constants.PermCmdMaskAsLivree, CmdMaskAsLivree);
            prefsService.SetBool(Constants.PermCmdMaskAsNonLivree, CmdMaskAsNonLivree);
            prefsService.SetBool(Constants.PermEnableGestionMultiTarif, EnableGestionMultiTarif);
            prefsService.SetBool(Constants.PermIsMarkItemsAsNotSent, IsMarkItemsAsNotSent);
            prefsService.SetBool(Constants.PermCanEditAprovedEntities, CanEditAprovedEntities);
            prefsService.SetBool(Constants.PermRemoveApprovedChargDech, RemoveApprovedChargDech);
            prefsService.SetBool(Constants.PermCreateTransactDecWithoutTiers, CreateTransactDecWithoutTiers);


            // The last tab name is saved with the other values, so it is only persisted when
            // SaveAllSettings runs.
            prefsService.SetInt(Constants.PrefsLastTabName, LastTabName);

            // The model id strings are written one per key.
            prefsService.SetString(Constants.PrefsDefaultEtalageModelId, DefaultEtalageModelId);
            prefsService.SetString(Constants.PrefsDefaultPieceModelId, DefaultPieceModelId);
            prefsService.SetString(Constants.PrefsDefaultPieceHtmlModelId, DefaultPieceHtmlModelId);
            prefsService.SetString(Constants.PrefsDefaultTransactModelId, DefaultTransactModelId);
            prefsService.SetString(Constants.PrefsDefaultTransactHtmlModelId, DefaultTransactHtmlModelId);
            prefsService.SetString(Constants.PrefsDefaultChrgModelId, DefaultChrgModelId);
            prefsService.SetString(Constants.PrefsDefaultCodeBarreModelId, DefaultCodeBarreModelId);
            // PrinterType is written here, so a stored -1 stays -1 after a reload.
            prefsService.SetInt(Constants.PrefsPrinterType, PrinterType);
            prefsService.SetString(Constants.PrefsBluetoothDeviceAddress, BluetoothDeviceAddress);


            // PriceToLoad is written as an int.
            prefsService.SetInt(Constants.PrefsPriceToLoad, PriceToLoad);

            prefsService.SetBool(Constants.PrefsQaDisplayQtePad, QaDisplayQtePad);

            prefsService.SetBool(Constants.PrefsQaDisplayQtePad, QaDisplayQtePad);

            // Written after QaDisplayQtePad.
            prefsService.SetBool(Constants.PrefsQaResetAfterCreatePiece, QaResetAfterCreatePiece);

            // DisplayActionsPage and DefaultAction are written together.
            prefsService.SetBool(Constants.PrefsDisplayActionsPage, DisplayActionsPage);
            prefsService.SetInt(Constants.PrefsDefaultAction, DefaultAction);

            // The last two option flags before the licence flag.
            prefsService.SetBool(Constants.PrefsCmdsComptabilserVersements, CmdsComptabilserVersements);
            prefsService.SetBool(Constants.PrefsInitTransactMantantWithSolde, InitTransactMantantWithSolde);

            // The licence flag is persisted under its own key, while LicenseContent is never
            // persisted.
            prefsService.SetBool(Constants.PrefsLicActivated, LicActivated);

            // This must stay after the last Set call. A write added below it would not be covered
            // by this checkpoint.
            prefsService.Checkpoint();
        }
        #endregion

        #region Fields 

        /// <summary>
        /// One backing field per property. Each starts at its type default until LoadAllSettings
        /// assigns it through the matching setter.
        /// </summary>
        private bool backupBeforeImport;
        /// <summary>
        /// Read and written only by the plain DefaultTheme setter, which raises no notification.
        /// </summary>
        private int defaultTheme;
        private bool isSecureSynch;
        private bool isCodeClisRequired;
        private bool showHistoPrice;
        /// <summary>
        /// The four photo fields and the five listing fields below back properties with plain
        /// setters.
        /// </summary>
        private bool isProdEditDisplayPhoto;
        private bool isProdInfosDisplayPhoto;
        private bool isInvDetDisplayPhoto;
        private bool isPceDetDisplayPhoto;
        private bool isDisplayPvs;
        private int defaultProduitListing;
        private int defaultQaListing;
        private int defaultPceListing;
        private int defaultInvListing;
        private int defaultFdrListing;
        private bool isAlwaysPrintQteWithDecPoint;
        private bool isPrintHeader;
        private bool isPrintTotals;
        private bool isShowTotalUv;
        private bool isAlwaysPrintInUppercase;
        private bool isRemoveDiacritics;
        private bool isPromotionEnabled;
        /// <summary>
        /// String fields start as null, not empty, until LoadAllSettings gives them their
        /// fallbacks.
        /// </summary>
        private string footer1;
        private string footer2;
        private string footer3;
        /// <summary>
        /// May hold mixed case in memory, while SaveAllSettings stores a lower-case copy.
        /// </summary>
        private string dataStorage;
        private string server;
        private string remoteDirectoryConfigsPath;
        private string remoteDirectoryImportPath;
        private string remoteDirectoryExportPath;
        private string remoteDirectoryPhotoPath;
        private string remoteDirectoryReportsPath;
        private string remoteDirectorySynthesesPath;
        private int lastTabName;
        private bool cmdsComptabliserVers;
        private bool initTransactMantantWithSolde;
        /// <summary>
        /// Backs LicActivated through a plain setter.
        /// </summary>
        private bool liceActivated;

        private string printerIpAddress;
        private int printerPort;
        private int defaultPort;
        private int timeout;
        private string userName;
        private string password;
        private int defaultCodePage;
        private string bluetoothDeviceAddress;
        private string defaultPieceModelId;
        private string defaultPieceHtmlModelId;
        private string defaultTransactModelId;
        private string defaultTransactHtmlModelId;
        private string defaultChrgModrlId;
        private string defaultEtalageModelId;
        private string defaultCodeBarreModelId;

        /// <summary>
        /// Set to -1 by LoadAllSettings when no printer type has been stored.
        /// </summary>
        private int printerType;

        private bool isPhotoDataCompressed;
        private int customPhotoSize;
        private int imageFormat;
        private int photoCompressionQuality;

        /// <summary>
        /// Decimal fields, so comparisons in SetProperty use decimal value equality.
        /// </summary>
        private decimal tauxTimbre;
        private decimal maxValueTimbre;
        private bool isStockManagementEnabled;
        private bool alwaysMinimizeGeneratedJsonFile;

        private bool useAnimation;
        private bool useFocus;
        private bool tiersExtendSearchOtherFields;
        private bool prodsExtendSearchOtherFields;

        private bool isSearchByCodeProduitEnabled;
        private bool isSearchByCodeSuppProduitEnabled;
        private bool isSearchByCodeColisIncluded;
        private bool isSearchByRefProduitEnabled;
        private bool isSearchByBcProduitEnabled;
        private bool isSearchByDesignProduitEnabled;
        private bool isSearchByCodeTiersIncluded;
        private bool isSearchByNomTiersIncluded;
        private int pieceOptQte;
        private int invQteOption;

        private bool alwaysShowInvDetailEditPage;
        private bool alwaysDisplayAddOptionsInv;
        private bool alwaysShowPieceDetailEditPage;
        private bool alwaysDisplayAddOptionsPiece;

        private bool alwaysAskForPieceType;
        private bool visteAskForTypeTiers;
        private bool fastCreateAskPieceType;
        private bool autoFillPiece;
        private bool alwaysShowDispoInfos;
        private bool autoFillPieceAllType;
        private bool useQteColisIfProduitGereParColis;
        private bool searckByKw;
        private bool dispAdvSrch;
        private bool tiersSearckByKw;
        private bool tiersDispAdvSrch;
        /// <summary>
        /// The location values are doubles, except searchMaxDistance, which is an int.
        /// </summary>
        private double toleratedDistance;

        private double timeoutGetCurrentPosition;
        private double desiredAccuracy;
        private int searchMaxDistance;
        private bool isTrafficEnabled;
        private bool moveImportedData;
        private bool removeImportedData;

        private bool pieceStockCheckProximite;
        private bool pieceStockSaveCurrentLocation;
        private bool pieceNonStockCheckProximite;
        private bool pieceNonStockSaveCurrentLocation;
        private bool visiteCheckProximite;
        private bool visiteSaveCurrentLocation;
        private bool transactCheckProximite;
        private bool transactSaveCurrentLocation;
        private bool isUseCached;
        private bool isUpdateProdExtraInfos;
        private bool isUpdateTiersExtraInfos;
        private bool alwaysAskEntityReadOnly;
        private bool alwaysAskForDeleteItem;
        /// <summary>
        /// The company detail strings stay null until LoadAllSettings runs.
        /// </summary>
        private string raisonSociale;
        private string line2;
        private string adresse;
        private string tel;
        private string fax;
        private string email;
        private string siteWeb;
        private string nis;
        private string idFisc;
        private string nif;
        private string rc;
        private string ai;
        private string compte1;
        private string compte2;
        private int vendeurId;
        private string vendeurCode;
        private string vendeurName;
        private string cryptedPwd;
        private string bddId;
        private int defaultModeId;
        private int transactDefaultModeId;
        private string synthLastUpdateData;
        private bool allowModifyInfosProds;
        private bool allowModifyInfosTiers;

        private bool allowModifySynchCmds;
        /// <summary>
        /// The one field whose load uses its current value as the fallback.
        /// </summary>
        private bool showPmp;
        private bool canCreateSpecialPieces;
        private bool canCreateStockPieces;
        private bool canCreateFiscPieces;

        private bool allowRemoveSynchCmds;
        private bool allowRemoveSynchEnttzFromQualatra;
        private bool allowModifyPrice;
        private bool allowModifyTiersPosition;
        private bool allowAddNewProduit;
        private bool allowAddNewTiers;
        private bool cmdMaskAsLivree;
        private bool cmdMaskAsNonLivree;
        private bool enableGestionMultiTarif;
        private bool isMarkItemsAsNotSent;
        private bool canEditAprovedEntities;
        private bool removeApprovedChargDech;
        private bool createTransactDecWithoutTiers;
        private int typePieceDefault;


        private int priceToLoad;

        /// <summary>
        /// Held only in memory, through a plain setter.
        /// </summary>
        private string licenseContent;

        /// <summary>
        /// A double that starts at 0, which is also its load fallback.
        /// </summary>
        private double zoomLevel;
        private int defaultMapType;

        private bool qaDisplayQtePad;
        private bool qaResetAfterCreatePiece;

        private int pieceCreatePieceDefType;
        private int quickAddCreatePieceDefType;

        private int defaultAction;

        private bool displayActionsPage;

        private bool pieceDisplayQtePadAfterInsert;

        private bool invDisplayQtePadAfterInsert;
        private bool qaDisplayQtePadAfterSelect;

        /// <summary>
        /// These four strings are null until loaded and empty on a fresh load.
        /// </summary>
        private string dbxAppKey;
        private string dbxUserId;
        private string dbxAccessToken;
        private string dbxRefreshToken;
        /// <summary>
        /// Backs DisplayPrintParams, whose load fallback is true.
        /// </summary>
        private bool isDisplayPrintParams;

        #endregion
    }
}
