/*
 * Collects the app's shared user texts, navigation parameter keys, preference and permission keys,
 * file extensions, folder names, numeric limits and enumerations as static members of one static
 * class. Most string fields take the result of a.b.aes for a fixed integer argument, some hold
 * their own identifier through nameof, and a few are literals or consts. The non-const fields are
 * set once, in declaration order, when the runtime initializes the type. The two lists read other
 * values at that moment, so they depend on what is declared above them. Consts are copied into
 * callers at compile time, and reading one does not start that initialization. Nested enums give
 * integer codes to piece types, sync sources, list styles, printer and barcode settings and other
 * choices.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Qualatra.Core.Services;
using Xamarin.Forms;

namespace Qualatra.Core.Helpers
{
    /// <summary>
    /// Holds shared texts, navigation and preference keys, extensions, folder names, limits and
    /// enumerations. Every string field except the consts gets its value from a.b.aes when the
    /// class is first touched. Static field initializers run in textual order, so a field that
    /// reads another field must be declared after it.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// DataStorageFtp and DataStorageDbx are const, so their values are compiled into every
        /// caller. Changing either one needs a rebuild of all dependent assemblies.
        /// </summary>
        public const string DataStorageFtp = "ftp";
        /// <summary>
        /// Both storage kinds are plain literals, so a caller can compare a stored preference
        /// against them without triggering the type initializer. Their spelling, including the
        /// lower case, is the exact text such a comparison must meet.
        /// </summary>
        public const string DataStorageDbx = "dropbox";

        /// <summary>
        /// The scheme in Callback must stay equal to CallbackScheme. Change both together.
        /// </summary>
        public const string Callback = "qualatra://callback";
        /// <summary>
        /// Must match the part of Callback before "://".
        /// </summary>
        public const string CallbackScheme = "qualatra";
        #region chaines fixes
        /// <summary>
        /// These fields are public static but not readonly, so any code can reassign them at run
        /// time. The whole app would then see the new value.
        /// </summary>
        public static string FrmtDateVal = a.b.aes(21812);
        public static string Sdt = a.b.aes(21765);
        /// <summary>
        /// Plain number with no lookup behind it. Raising or lowering it changes how many rows
        /// every caller that reads it treats as one page.
        /// </summary>
        public static int PageSize = 21;
        public static string PublicKey = a.b.aes(21785);
        public static string DbPassword = a.b.aes(21961);
        public static string DefaultCryptedPwd = a.b.aes(21955);
        public static string boslt = a.b.aes(21922);
        public static string Wc = a.b.aes(21893);

        /// <summary>
        /// a.b.aes runs once per field, during type initialization, and not on every read. Each
        /// later read returns whatever string was stored then. If any a.b.aes call in this class
        /// throws during that pass, the runtime wraps the error in a TypeInitializationException.
        /// Every later access to any non-const member of Constants then fails again, so one failing
        /// argument anywhere here disables the whole class, not just its own field.
        /// </summary>
        public static string DbxInitAuthUrl = a.b.aes(22143);
        public static string DbxTitle = a.b.aes(22061);
        public static string MustConnectDbxAccount = a.b.aes(22053);
        public static string ContactCompanyForLicense = a.b.aes(22047);



        /// <summary>
        /// The busy-state texts from here to ImportDataWithCleanDb each pass their own argument,
        /// and none of these twelve arguments repeats within the group. Editing one argument
        /// changes only that field.
        /// </summary>
        public static string LoadingMessage = a.b.aes(22154);
        public static string Importing = a.b.aes(22169);
        public static string Processing = a.b.aes(22369);
        public static string Calculating = a.b.aes(22390);
        public static string MoveDeleteFiles = a.b.aes(22363);
        public static string BddCleaning = a.b.aes(22322);
        public static string Initializing = a.b.aes(22278);
        public static string Moving = a.b.aes(22504);
        public static string RemoteMoving = a.b.aes(22516);
        public static string Deleting = a.b.aes(22443);
        public static string ImportDataWithoutCleanDb = a.b.aes(22452);
        /// <summary>
        /// The with-clean and without-clean import texts are a pair chosen by the caller, but they
        /// take unrelated arguments (22452 and 18552). Changing one leaves the other as it was.
        /// </summary>
        public static string ImportDataWithCleanDb = a.b.aes(18552);

        /// <summary>
        /// Two separate validation texts, one for a missing IP address and one for a missing
        /// Bluetooth device. Each has its own argument, so a network printer setting and a
        /// Bluetooth setting can report different messages.
        /// </summary>
        public static string IpAdrMustSpecified = a.b.aes(18527);
        public static string PeriphBluetoothNotSpecified = a.b.aes(18469);

        public static string UknownPrinter = a.b.aes(18451);
        public static string ModePaiementText = a.b.aes(18659);



        public static string ImportCmdListMessage = a.b.aes(18673);
        public static string ImportChgsListMessage = a.b.aes(18643);
        public static string GetProdsListMessage = a.b.aes(18612);
        public static string GetTiersListMessage = a.b.aes(18799);

        public static string Receiving = a.b.aes(18754);
        public static string Updating = a.b.aes(18732);
        /// <summary>
        /// Appname and AppNameTitle are separate fields with different arguments (18748 and 18849).
        /// Code that shows one cannot rely on it equalling the other.
        /// </summary>
        public static string Appname = a.b.aes(18748);


        /// <summary>
        /// DbFilename, DatabaseFolder and BackupdbFolderName are path parts, not messages. Nothing
        /// here checks their values, so whatever a.b.aes returns, null included, reaches every
        /// caller that builds a path from them.
        /// </summary>
        public static string DbFilename = a.b.aes(18741);
        public static string DatabaseFolder = a.b.aes(18703);



        public static string BackupdbFolderName = a.b.aes(18694);
        public static string NotActivatedApp = a.b.aes(18719);
        public static string NoDataToImport = a.b.aes(18937);
        public static string NoDataToPrint = a.b.aes(18885);
        public static string AppNameTitle = a.b.aes(18849);
        public static string TiersNotAvailable = a.b.aes(18854);
        public static string ModeNotAvailable = a.b.aes(18817);



        public static string NotDefinedStatus = a.b.aes(19046);
        public static string CantOpenMap = a.b.aes(19014);
        public static string InfosTitle = a.b.aes(18980);
        public static string TryAgainLater = a.b.aes(19005);
        /// <summary>
        /// QteMustGtZero, MontantMustGtZero and MontantMustNotEqToZero (further down) are three
        /// distinct texts with three distinct arguments. A "greater than zero" rule and a "not
        /// equal to zero" rule therefore report different wording.
        /// </summary>
        public static string QteMustGtZero = a.b.aes(18971);
        public static string InvLabelNotAvailable = a.b.aes(19195);
        public static string PieceMustHaveDetails = a.b.aes(19143);


        public static string EmptyCode = a.b.aes(19111);
        public static string EmptyDesign = a.b.aes(19087);
        public static string TaxeNotAvailable = a.b.aes(19310);
        public static string SFamilleNotAvailable = a.b.aes(19273);
        public static string MarqueNotAvailable = a.b.aes(19240);
        public static string StatutNotAvailable = a.b.aes(19253);
        public static string EmplNotAvailable = a.b.aes(19231);


        public static string FamNotAvailable = a.b.aes(19454);
        public static string EmptyName = a.b.aes(19423);
        public static string MontantMustGtZero = a.b.aes(19364);
        public static string MontantMustNotEqToZero = a.b.aes(19353);
        public static string TarifRequired = a.b.aes(19578);

        public static string TestConnection = a.b.aes(19498);

        /// <summary>
        /// IsSynching passes 19483 and Synching, much further down, passes 30696. The two are
        /// independent fields even though their names are close.
        /// </summary>
        public static string IsSynching = a.b.aes(19483);
        /// <summary>
        /// The title and message below come from different lookups. Keep them paired when one is
        /// edited.
        /// </summary>
        public static string RemoveDbxAccountTitle = a.b.aes(19659);
        public static string RemoveDbxAccountMsg = a.b.aes(19673);

        #endregion
        #region parametres des pages de parcours
        /// <summary>
        /// Navigation parameter keys. The page that sends a value and the page that reads it must
        /// use the same field, so renaming or re-pointing one breaks both sides.
        /// </summary>
        public static string IdParam = a.b.aes(19596);
        /// <summary>
        /// SortParams keeps a plural name while its neighbours end in Param. Callers must use this
        /// exact field name, because the key value itself comes from a.b.aes(19585).
        /// </summary>
        public static string SortParams = a.b.aes(19585);
        public static string ItemsParam = a.b.aes(19610);
        public static string TypePieceParam = a.b.aes(19600);

        public static string TypeChrgParam = a.b.aes(19607);
        /// <summary>
        /// PieceTypeId (19816) and TypePieceParam (19600) are two separate keys. A page that writes
        /// under one and reads under the other would not find the value.
        /// </summary>
        public static string PieceTypeId = a.b.aes(19816);


        public static string TypeChargement = a.b.aes(19809);
        public static string TiersTypeId = a.b.aes(19833);
        public static string TitleParam = a.b.aes(19829);
        public static string IsEntryPwdParam = a.b.aes(19787);
        public static string IsTypeTextParam = a.b.aes(19781);
        public static string IsTiersSpecialParam = a.b.aes(19807);

        public static string ProduitIdParam = a.b.aes(19753);
        public static string TiersIdParam = a.b.aes(19747);
        public static string TypeEx = a.b.aes(19771);

        public static string TransactTypeId = a.b.aes(19760);
        public static string TaxeIdParam = a.b.aes(19713);
        public static string ColisageIdParam = a.b.aes(19718);

        public static string DataParam = a.b.aes(19731);
        /// <summary>
        /// DataParam (19731) also feeds LicenseDataFieldName further down, while BakParam has its
        /// own argument. Editing DataParam's argument alone would separate it from that license
        /// field.
        /// </summary>
        public static string BakParam = a.b.aes(19734);



        public static string PceExtraInfosParam = a.b.aes(19937);
        public static string UserInput = a.b.aes(19954);
        public static string EntityDataParam = a.b.aes(19916);
        public static string UsePvsParam = a.b.aes(19909);
        public static string FinderKeywordParam = a.b.aes(19930);

        public static string ReloadId = a.b.aes(19922);
        public static string ExpDate = a.b.aes(19883);
        public static string PrintOptionsTitle = a.b.aes(19873);
        public static string PrintParams = a.b.aes(19892);
        public static string PrintContextParam = a.b.aes(19840);
        public static string ListPeripthEmpty = a.b.aes(19846);



        public static string InvalidAdr = a.b.aes(20066);
        /// <summary>
        /// FormatBackupFilename and FormatBackupDatabaseFilename pass the same argument (20036), so
        /// they resolve to the same value. Changing one lookup separates them.
        /// </summary>
        public static string FormatBackupFilename = a.b.aes(20036);
        public static string FormatBackupDatabaseFilename = a.b.aes(20036);

        /// <summary>
        /// The remote backup root is a separate value from the local BackupdbFolderName. Each takes
        /// its own argument, so local and remote backup locations can differ.
        /// </summary>
        public static string RemoteBackupRootDir = a.b.aes(20048);

        public static string QteParam = a.b.aes(20008);
        public static string VersementParam = a.b.aes(20012);
        public static string NetParam = a.b.aes(20006);
        public static string ImagePathParam = a.b.aes(20026);
        public static string IsModeColisParam = a.b.aes(20018);


        /// <summary>
        /// These four keys carry the source for creating a piece: a clone id, a source piece id,
        /// fast-create data and an ordinary-command flag. Each has a distinct argument, so a page
        /// can receive several of them at once without collision.
        /// </summary>
        public static string CloneIdParam = a.b.aes(19980);
        public static string CreateFromPieceIdParam = a.b.aes(19972);
        public static string FastCreateDataParam = a.b.aes(19988);
        public static string CreateFromOrdinaryCmdParam = a.b.aes(20193);

        public static string SelectedEntityIdParam = a.b.aes(20219);
        public static string DefaultActionIdParam = a.b.aes(20210);
        public static string BarcodeParam = a.b.aes(20171);
        public static string NewTiersIdParam = a.b.aes(20163);
        public static string NewProduitIdParam = a.b.aes(20166);
        public static string OptQteParam = a.b.aes(20189);
        public static string SynthTitleParam = a.b.aes(20178);
        #endregion
        #region Extension des differents types d'enttites
        /// <summary>
        /// Extension keys for each entity file type. extCfg and ConfigFilenameExt both pass 20341,
        /// so they stay equal unless one is re-pointed.
        /// </summary>
        public static string extProd = a.b.aes(20143);
        public static string extTiers = a.b.aes(20133);
        public static string extColi = a.b.aes(20154);
        public static string extCodeSupp = a.b.aes(20144);
        public static string extTva = a.b.aes(20150);
        public static string extPromo = a.b.aes(20109);
        public static string extRegion = a.b.aes(20099);
        public static string extPce = a.b.aes(20102);
        public static string extMode = a.b.aes(20125);
        public static string extFam = a.b.aes(20112);
        public static string extMrq = a.b.aes(20119);
        public static string extSfam = a.b.aes(20330);
        public static string extEmpl = a.b.aes(20320);
        public static string extStatut = a.b.aes(20326);
        public static string extStaVis = a.b.aes(20349);
        public static string extCfg = a.b.aes(20341);
        public static string extInv = a.b.aes(20296);
        public static string extChrg = a.b.aes(20303);
        public static string extTrans = a.b.aes(20293);
        /// <summary>
        /// oExtTiers and oExtVis sit beside extTiers but pass different arguments (20314 and 20305
        /// against 20133). A file matched by one pattern is not assumed to match the other.
        /// </summary>
        public static string oExtTiers = a.b.aes(20314);
        public static string oExtVis = a.b.aes(20305);
        /// <summary>
        /// Pattern used to match every JSON file. It must stay consistent with extJson when both
        /// are used on the same folder.
        /// </summary>
        public static string AllJsonFilesExt = a.b.aes(20308);
        /// <summary>
        /// extChrg2 (20265) and extChrg (20303) are distinct values. Code that lists loading files
        /// under one extension will not see those saved under the other.
        /// </summary>
        public static string extChrg2 = a.b.aes(20265);
        public static string extHis = a.b.aes(20268);
        public static string ZipFileExt = a.b.aes(20259);
        public static string extJson = a.b.aes(20281);
        public static string LicenseRqExt = a.b.aes(20287);
        public static string LicenseExt = a.b.aes(20277);
        public static string ConfigFilenameExt = a.b.aes(20341);
        #endregion
        #region division des differents types d'enttites
        /// <summary>
        /// ReportsDir, EtalagesDir and PiecesDir are folder names. The SynchNo* strings that follow
        /// are one text per entity kind, each with its own argument, so each kind can report
        /// "nothing to sync" separately.
        /// </summary>
        public static string ReportsDir = a.b.aes(20239);
        public static string EtalagesDir = a.b.aes(20231);
        public static string PiecesDir = a.b.aes(20254);
        public static string SynchNoVisites = a.b.aes(20247);
        public static string SynchNoTransactions = a.b.aes(20452);
        public static string SynchNoTiers = a.b.aes(20424);
        public static string SynchNoProduits = a.b.aes(20423);
        public static string SynchNoPieces = a.b.aes(20439);
        public static string SynchNoInventaires = a.b.aes(20386);
        public static string SynchNoChargsDechargs = a.b.aes(20404);

        public static string ModelesEtalageFilename = a.b.aes(20374);
        /// <summary>
        /// This lookup index sits far from its neighbours but is read in the same way as the rest.
        /// </summary>
        public static string PrintReportsFielname = a.b.aes(16485);
        #endregion
        #region Une
        /// <summary>
        /// 10000 is a raw count with no unit in the name. Check how the license client reads it
        /// before changing it. Unlike most fields here it is not a lookup, so it can be edited
        /// directly.
        /// </summary>
        public static Int32 LicenseServerTimeout = 10000;
        /// <summary>
        /// Title and message for the same error come from two arguments (16496 and 16502). A dialog
        /// showing both depends on both calls succeeding at initialization.
        /// </summary>
        public static string ErrorDtTitle = a.b.aes(16496);
        public static string ErrorDtMsg = a.b.aes(16502);





        /// <summary>
        /// remoteReqFolder and remoteLicFolder are paired remote folders for license requests and
        /// license files. Both ends of the exchange must agree on them.
        /// </summary>
        public static string remoteReqFolder = a.b.aes(16473);
        public static string remoteLicFolder = a.b.aes(16470);
        /// <summary>
        /// AccessDeniedTitle and AccessDenied form another title and message pair with separate
        /// arguments, 16423 and 16444.
        /// </summary>
        public static string AccessDeniedTitle = a.b.aes(16423);
        public static string AccessDenied = a.b.aes(16444);
        public static string tiersSelectedMsg = a.b.aes(16386);
        public static string tiersNotFoundMsg = a.b.aes(16406);
        #endregion
        #region Deux
        /// <summary>
        /// This region is followed directly by a lookup-based field. Keep ordering rules in mind
        /// when adding initializers.
        /// </summary>
        public static string foundMoreThanOne = a.b.aes(16632);
        #endregion

        /// <summary>
        /// PrintModelNotSpecified sits outside every region, but it is initialized in the same
        /// top-to-bottom pass as its neighbours.
        /// </summary>
        public static string PrintModelNotSpecified = a.b.aes(16588);


        /// <summary>
        /// These three options must be declared above QteOptionActions. Static initializers run top
        /// to bottom, so the list would otherwise capture null entries.
        /// </summary>
        public static string QteOptSum = a.b.aes(16550);
        public static string QteOptReplace = a.b.aes(16523);
        public static string QteOptCancel = a.b.aes(16517);

        /// <summary>
        /// Built once at type initialization from the three option texts, in order: sum, replace,
        /// cancel. A caller that picks by index depends on that order. Reassigning the fields later
        /// does not update this list.
        /// </summary>
        public static List<string> QteOptionActions = new List<string>()
        {
          QteOptSum, QteOptReplace, QteOptCancel
        };

        /// <summary>
        /// PieceState is initialized after QteOptionActions. Because the list holds no reference to
        /// it, this field's position does not matter for that list.
        /// </summary>
        public static string PieceState = a.b.aes(16531);
        /// <summary>
        /// ItemMarkedAsNotSent and ItemsMarkedAsNotSent pass the same argument (16534), so singular
        /// and plural resolve to the same text.
        /// </summary>
        public static string ItemMarkedAsNotSent = a.b.aes(16534);

        public static string ItemsMarkedAsNotSent = a.b.aes(16534);

        /// <summary>
        /// AllFilesDeleted (16737) and AllFilesDeletedSuccessfully (26700) are separate texts. Code
        /// that displays one after a delete operation cannot assume the other says the same thing.
        /// </summary>
        public static string AllFilesDeleted = a.b.aes(16737);
        /// <summary>
        /// Three style entries read by position. Inserting or reordering entries changes which
        /// style a stored index selects.
        /// </summary>
        public static List<string> MapStyles = new List<string>()
        {
            a.b.aes(16866), a.b.aes(16891), a.b.aes(16885)
        };

        /// <summary>
        /// The three Synth*Foler fields name a root folder, a data folder and a template folder,
        /// and SynthMetaFilename names a file in that tree. All four take distinct arguments, so
        /// each path part can be changed alone.
        /// </summary>
        public static string NoPhotoFileFound = a.b.aes(16714);
        public static string MsgPvInfPmp = a.b.aes(16685);
        public static string SynthRootFoler = a.b.aes(16842);
        public static string SynthDataFoler = a.b.aes(16839);
        public static string SynthTemplFoler = a.b.aes(16861);
        public static string SynthMetaFilename = a.b.aes(16850);

        /// <summary>
        /// The Bluetooth title and the enable, disable and not-available texts all have separate
        /// arguments. BluetoothEnabled and BluetoothDisabled just below are status texts, distinct
        /// from the EnableBluetooth and DisableBluetooth action texts.
        /// </summary>
        public static string BluetoothTitle = a.b.aes(16812);
        public static string EnableBluetooth = a.b.aes(16806);
        public static string DisableBluetooth = a.b.aes(16781);
        public static string BluetoothNotAvailable = a.b.aes(16788);

        public static string BluetoothEnabled = a.b.aes(16998);
        public static string BluetoothDisabled = a.b.aes(16968);



        /// <summary>
        /// EmptyPeriph, PeriphNotSpecified and PeriphNotFound give three distinct device errors.
        /// PeriphBluetoothNotSpecified near the top is a fourth, separate text.
        /// </summary>
        public static string EmptyPeriph = a.b.aes(16990);
        public static string PeriphNotSpecified = a.b.aes(16958);
        public static string PeriphNotFound = a.b.aes(16927);

        public static string BtSocketNotConnected = a.b.aes(17144);

        /// <summary>
        /// File and folder creation errors. InvalidFolderName and InvalidFileConfigName use
        /// different arguments (17034 and 17042), so folder and config-file validation can report
        /// separately.
        /// </summary>
        public static string UnkownPbCreateLogFile = a.b.aes(17093);
        public static string InvalidFolderName = a.b.aes(17034);
        public static string InvalidFileConfigName = a.b.aes(17042);
        public static string CreateFolderUnkownPb = a.b.aes(17267);
        public static string InvalidLicense = a.b.aes(17197);
        public static string Unreachable = a.b.aes(17212);
        public static string DataInvalid = a.b.aes(17162);
        public static string InvalidUid = a.b.aes(17183);
        /// <summary>
        /// LicenseDataFieldName passes 19731, the same argument as DataParam, so the license field
        /// name and the navigation key resolve to the same value.
        /// </summary>
        public static string LicenseDataFieldName = a.b.aes(19731);
        /// <summary>
        /// PurchaseDateField, OldCustField, Email, Dgem and Index follow LicenseDataFieldName as
        /// field names. Their values come only from a.b.aes, so any reader and writer of those
        /// fields must use these same members.
        /// </summary>
        public static string PurchaseDateField = a.b.aes(17381);
        public static string OldCustField = a.b.aes(17392);
        public static string Email = a.b.aes(17352);
        public static string Dgem = a.b.aes(17358);
        public static string Index = a.b.aes(17349);
        public static string MaxReached = a.b.aes(17371);

        /// <summary>
        /// Free-tier caps: 9 pieces, 3 loadings, 7 products, 11 inventory details, 21 third
        /// parties. They are mutable statics, not consts, so code can change them at run time.
        /// </summary>
        public static int MaxPiece = 9;
        public static int MaxChargement = 3;
        public static int MaxProds = 7;
        public static int MaxDetInv = 11;
        public static int MaxTiers = 21;

        /// <summary>
        /// InvalidLicenseFile, ExpiredLicense and LicenseExpired (further down, 25180) are three
        /// separate texts. LicenseFormatDate sits among them but is a separate value, and its text
        /// is whatever a.b.aes returns for 17310.
        /// </summary>
        public static string InvalidLicenseFile = a.b.aes(17316);
        public static string ExpiredLicense = a.b.aes(17295);
        public static string LicenseFormatDate = a.b.aes(17310);
        public static string LicenseExpireDate = a.b.aes(17515);
        public static string LicenseTrialTime = a.b.aes(17533);
        public static string LicensePbCreateRequest = a.b.aes(17482);
        /// <summary>
        /// Pwd and PwdsNottheSame pass adjacent numbers (17464 and 17463) but different ones. They
        /// are not the same text.
        /// </summary>
        public static string Pwd = a.b.aes(17464);
        public static string PwdsNottheSame = a.b.aes(17463);
        /// <summary>
        /// Backup and Backups differ (17651 and 17612). Backup's argument is shared with SaveData
        /// further down.
        /// </summary>
        public static string Backup = a.b.aes(17651);
        public static string Backups = a.b.aes(17612);
        public static string AdminPwd = a.b.aes(17624);
        public static string ChooseColisage = a.b.aes(17581);
        public static string CmdsNonLivrees = a.b.aes(17586);
        /// <summary>
        /// HomePageTitle (17548) and TitleHome (17540) are two fields for what looks like one page.
        /// Changing either argument affects only the callers of that field.
        /// </summary>
        public static string HomePageTitle = a.b.aes(17548);
        public static string TitleHome = a.b.aes(17540);
        public static string JrlChargementTitle = a.b.aes(17564);
        public static string TitlePiece = a.b.aes(17768);
        public static string TitleStock = a.b.aes(17760);
        public static string TitleInfosProduit = a.b.aes(17766);
        public static string TitleTiersList = a.b.aes(17780);
        public static string TitleTiersMap = a.b.aes(17730);
        public static string Transacts = a.b.aes(17744);
        public static string TitleStats = a.b.aes(17711);
        public static string Advanced = a.b.aes(17722);
        public static string About = a.b.aes(17714);
        public static string Validation = a.b.aes(17677);
        public static string Parameters = a.b.aes(17670);
        public static string Login = a.b.aes(17682);
        public static string PieceTabTitleInfos = a.b.aes(17896);
        public static string PieceTabTitleDetails = a.b.aes(17902);
        public static string AlreadyApprovedMsg = a.b.aes(17913);
        public static string Approved = a.b.aes(17865);
        public static string ChargementLocked = a.b.aes(17856);
        public static string ChargementTitle = a.b.aes(17848);
        public static string ChargementApproved = a.b.aes(17845);
        public static string UnEditableSynchedChrgDechg = a.b.aes(17822);
        public static string ChargementProdsNotFound = a.b.aes(17967);
        public static string DechgSuccessfullyCreated = a.b.aes(18136);
        /// <summary>
        /// ChargementLabel, ChargementTitle and PieceTypeFullLabelChrg all pass 17848 and resolve
        /// together. Likewise DechargementLabel and PieceTypeFullLabelDechrg pass 18050, and
        /// ChargementPluLabel and JrlChargementTitle pass 17564.
        /// </summary>
        public static string ChargementLabel = a.b.aes(17848);
        public static string DechargementLabel = a.b.aes(18050);
        public static string ChargementAbrLabel = a.b.aes(18064);
        public static string DechargementAbrLabel = a.b.aes(18070);
        public static string ChargementPluLabel = a.b.aes(17564);
        public static string DechargementPluLabel = a.b.aes(18273);
        public static string EntityNotChargOrDechrgMsg = a.b.aes(18302);
        public static string DataMustSavedBeforeAprove = a.b.aes(18235);
        public static string TitleVisites = a.b.aes(18182);
        /// <summary>
        /// TitleTiers (18206) is separate from TitleTiersList (17780) and the TitleClient,
        /// TitleFournisseur and TitleClisFrns group further down.
        /// </summary>
        public static string TitleTiers = a.b.aes(18206);
        /// <summary>
        /// Shares 17586 with CmdsNonLivrees.
        /// </summary>
        public static string TitleCommandes = a.b.aes(17586);
        /// <summary>
        /// TitleQuickAdd and TitleQuickAdd2 are distinct (18196 and 18403). The numeral only tells
        /// the two fields apart.
        /// </summary>
        public static string TitleQuickAdd = a.b.aes(18196);
        public static string TitleQuickAdd2 = a.b.aes(18403);
        public static string ReadOnlyTitle = a.b.aes(18425);
        public static string EnttApprov = a.b.aes(18423);
        public static string ReadOnlyText = a.b.aes(18392);
        public static string IsSentMsg = a.b.aes(18316);
        /// <summary>
        /// From here the arguments jump to the 30000s. Nothing in the code groups them by range,
        /// and each field is read on its own.
        /// </summary>
        public static string ApprouvReadOnly = a.b.aes(30799);
        public static string TitleAuthoz = a.b.aes(30777);
        public static string TitleSynchronization = a.b.aes(30775);
        public static string ExportDataToServer = a.b.aes(30727);
        /// <summary>
        /// Exit and QuitQualatra are separate texts with different arguments (30950 and 30974).
        /// </summary>
        public static string Exit = a.b.aes(30950);
        public static string QuitQualatra = a.b.aes(30974);
        public static string TitleAdmin = a.b.aes(30939);
        public static string AdminAlreadyConnected = a.b.aes(30929);
        public static string AdminAlreadyDeconnected = a.b.aes(30886);
        public static string WantToDisconnect = a.b.aes(30858);
        public static string TitleBdd = a.b.aes(31074);
        public static string OpNotAllowed = a.b.aes(31078);
        /// <summary>
        /// ClearDataTitle heads two messages, ClearDataMessage and ClearFolderMessage, each with
        /// its own argument. The title is therefore not tied to either body.
        /// </summary>
        public static string ClearDataTitle = a.b.aes(31045);
        public static string ClearDataMessage = a.b.aes(31066);
        public static string ClearFolderMessage = a.b.aes(30976);
        public static string MustCleanInv = a.b.aes(31156);
        public static string RestoreEraseBdd = a.b.aes(31335);
        public static string CompactTitle = a.b.aes(31271);
        public static string CompactMessage = a.b.aes(31280);
        public static string DeleteDatabaseTitle = a.b.aes(31262);
        public static string DeleteDatabaseMessage = a.b.aes(31464);
        public static string ImportConfigsTitle = a.b.aes(31454);
        public static string ImportConfigsMessage = a.b.aes(31397);
        public static string DatabaseRecreated = a.b.aes(31390);
        /// <summary>
        /// BddRestoreTitle and BddRestoreInvalidFormat belong with RestoreEraseBdd above. All three
        /// take distinct arguments.
        /// </summary>
        public static string BddRestoreTitle = a.b.aes(31602);
        public static string BddRestoreInvalidFormat = a.b.aes(31553);
        public static string TitleIdentification = a.b.aes(31569);
        public static string TitleModify = a.b.aes(31534);
        public static string TitleAdd = a.b.aes(31527);
        public static string DetailInventaireTitle = a.b.aes(31549);
        public static string ItemExistAnotherInv = a.b.aes(31537);
        public static string ItemSentReadOnly = a.b.aes(31737);
        /// <summary>
        /// DataTitle and Code are generic labels. DataCannotBeNull and PwdCannotBeNull below are
        /// the matching empty-input messages, each with its own argument.
        /// </summary>
        public static string DataTitle = a.b.aes(31657);
        public static string Code = a.b.aes(31648);
        public static string DataCannotBeNull = a.b.aes(31655);
        public static string PwdCannotBeNull = a.b.aes(31616);
        public static string DbxApiKeyCannotBeNull = a.b.aes(31843);
        public static string CannotRemoveSychedEnttz = a.b.aes(31827);
        public static string NoSituForSpecTiers = a.b.aes(31770);
        /// <summary>
        /// PieceNotPrintable is separate from NoDataToPrint near the top (18885). A caller that
        /// picks one over the other shows a different text.
        /// </summary>
        public static string PieceNotPrintable = a.b.aes(31991);
        public static string ChangeTiersAccessDenied = a.b.aes(31965);
        public static string DataMustBeGtZero = a.b.aes(31889);
        public static string AutoFillRequireTiers = a.b.aes(32114);
        public static string TitleInventaire = a.b.aes(32086);
        public static string TitleInventaires = a.b.aes(32035);
        public static string TitleListeInvs = a.b.aes(32063);
        public static string TitleCalc = a.b.aes(32012);
        /// <summary>
        /// CancelTitle passes 32086, the same as TitleInventaire, so both resolve to the same text.
        /// </summary>
        public static string CancelTitle = a.b.aes(32086);
        public static string CancelMessage = a.b.aes(32005);
        public static string CancelSelItemMessage = a.b.aes(32229);
        public static string ChangeStateSelItem = a.b.aes(32215);
        /// <summary>
        /// LicenseActivation, LicenseInvalidName, LicenseInvalidEmail and LicenseTitle form the
        /// license dialog texts. RemoveLicenseMessage and LicenseDeletedMessage report removal, and
        /// all six arguments differ.
        /// </summary>
        public static string LicenseActivation = a.b.aes(32128);
        public static string LicenseInvalidName = a.b.aes(32157);
        public static string LicenseInvalidEmail = a.b.aes(32360);
        public static string LicenseTitle = a.b.aes(32370);
        public static string RemoveLicenseMessage = a.b.aes(32330);
        public static string LicenseDeletedMessage = a.b.aes(32309);
        public static string SearchByCode = a.b.aes(32277);
        /// <summary>
        /// TitleSearchVerb (32506) and TitleSearchNoun (32455) are two separate texts. Code that
        /// needs a button label and a page title should read different members.
        /// </summary>
        public static string TitleSearchVerb = a.b.aes(32506);
        public static string TitleSearchNoun = a.b.aes(32455);
        public static string TitleDelete = a.b.aes(32465);
        public static string TitleSelect = a.b.aes(32429);
        /// <summary>
        /// SelectAllItems and UnSelectAllItems are list-action texts. miSelectAllText and
        /// miDeselectAllText further down are separate menu texts with their own arguments.
        /// </summary>
        public static string SelectAllItems = a.b.aes(32422);
        public static string UnSelectAllItems = a.b.aes(32408);
        public static string NaTitle = a.b.aes(32639);
        /// <summary>
        /// NaTitle and NaMsg pass the same argument (32639).
        /// </summary>
        public static string NaMsg = a.b.aes(32639);
        public static string DeleteAll = a.b.aes(32627);
        public static string DeleteSelectedItem = a.b.aes(32593);
        public static string CancelProdSelection = a.b.aes(32565);
        public static string ItemDeleted = a.b.aes(32533);
        public static string LogoDeleted = a.b.aes(32750);
        /// <summary>
        /// SaveData passes 17651, the same as Backup.
        /// </summary>
        public static string SaveData = a.b.aes(17651);
        /// <summary>
        /// SoldeTiers and SoldeMaxDepasse are distinct texts, 32767 and 32757.
        /// </summary>
        public static string SoldeTiers = a.b.aes(32767);
        public static string SoldeMaxDepasse = a.b.aes(32757);
        public static string VendeurNotSpecified = a.b.aes(32711);
        public static string ModeNotSpecified = a.b.aes(32674);
        public static string NotSpecifiedPhotoDir = a.b.aes(32652);
        /// <summary>
        /// From here the arguments fall back into the 28000s. Photo and remote-folder messages each
        /// have their own argument. RemotePhotoDirNotExist and RemoteSynthDirNotExist differ from
        /// the general RemoteFolderNotExist.
        /// </summary>
        public static string PhotosSynchSuccess = a.b.aes(28775);
        public static string RemotePhotoDirNotExist = a.b.aes(28763);
        public static string RemoteSynthDirNotExist = a.b.aes(28723);
        public static string RemoteFolderNotExist = a.b.aes(28911);
        public static string CleanSynthesesFolder = a.b.aes(28875);
        public static string LocalPhotoDirNotExist = a.b.aes(28842);
        public static string SynchPhotoCompleted = a.b.aes(28800);
        public static string Geoloc = a.b.aes(29031);
        /// <summary>
        /// PieceModifiedSuccessfully, PbUpdatePiece, PieceAddedSuccessfully and PbAddPiece pair
        /// success and failure texts for the same operation. Each of the four has a distinct
        /// argument.
        /// </summary>
        public static string PieceModifiedSuccessfully = a.b.aes(29047);
        public static string CalcSituSuccessfully = a.b.aes(29012);
        public static string CalcSituUnSuccessfully = a.b.aes(28981);
        public static string PbUpdatePiece = a.b.aes(28950);
        public static string PbWhenDeletTransact = a.b.aes(29127);
        public static string PbUpdateSoldeTiers = a.b.aes(29064);
        public static string PbUpdateInv = a.b.aes(29307);
        public static string PieceAddedSuccessfully = a.b.aes(29229);
        public static string PbAddPiece = a.b.aes(29195);
        public static string InvalidSearhcContext = a.b.aes(29408);
        /// <summary>
        /// TiersSelected shares 16386 with tiersSelectedMsg, and TiersNotFound shares 16406 with
        /// tiersNotFoundMsg.
        /// </summary>
        public static string TiersSelected = a.b.aes(16386);
        /// <summary>
        /// NoProdToAdd and ProdsNotAvailable are separate texts. InsufficientStock is a third,
        /// independent stock message.
        /// </summary>
        public static string NoProdToAdd = a.b.aes(29390);
        public static string NoBrowserInstalled = a.b.aes(29355);
        public static string InstallBrowser = a.b.aes(29374);
        public static string InsufficientStock = a.b.aes(29326);
        public static string ProdsNotAvailable = a.b.aes(29331);
        public static string UnkownPieceType = a.b.aes(29566);
        public static string UnkownTransType = a.b.aes(29511);
        /// <summary>
        /// TitleJournal, TitlePrint and All are short labels. All here is a string and has no link
        /// to the All members of the enums below.
        /// </summary>
        public static string TitleJournal = a.b.aes(29486);
        public static string TitlePrint = a.b.aes(29478);
        public static string All = a.b.aes(29491);
        public static string Transformation = a.b.aes(29451);
        public static string ChooseProduct = a.b.aes(29464);
        public static string ChooseTiers = a.b.aes(29678);
        public static string KeywordRequired = a.b.aes(29642);
        public static string ChoosePrice = a.b.aes(29648);

        #region PREF Valeurs par defaut
        /// <summary>
        /// The Prefs* strings are key names under which preferences are stored. Two keys that
        /// resolved to the same text would share a single stored value.
        /// </summary>
        public static string PrefsPriceToLoad = a.b.aes(29605);
        public static string PrefsStartTime = a.b.aes(29617);
        public static string PrefsQaDisplayQtePad = a.b.aes(29620);
        public static string PrefsQaResetAfterCreatePiece = a.b.aes(29572);


        /// <summary>
        /// These four keys are initialized back to back, with RedirectUri and OAuth2State right
        /// after them. A failure in any one of them stops the whole class from initializing.
        /// </summary>
        public static string PrefsAccessToken = a.b.aes(29804);
        public static string PrefsRefreshToken = a.b.aes(29823);
        public static string PrefsAppKey = a.b.aes(29760);
        public static string PrefsUserId = a.b.aes(29785);
        /// <summary>
        /// Built at type initialization. A lookup result that is not an absolute URI gives a
        /// relative Uri instead of failing the whole Constants type initializer.
        /// </summary>
        public static Uri RedirectUri = new Uri(a.b.aes(29790), UriKind.RelativeOrAbsolute);
        /// <summary>
        /// OAuth2State stays a string while RedirectUri above is parsed into a Uri. A comparison
        /// against a received value therefore works on the raw text.
        /// </summary>
        public static string OAuth2State = a.b.aes(29754);


        /// <summary>
        /// The print sort field and sort type are stored under separate keys. The sort direction
        /// values line up with the Sorted enum only where callers convert between them.
        /// </summary>
        public static string PrefsPrintSortField = a.b.aes(29750);
        public static string PrefsPrintSortType = a.b.aes(29703);
        public static string PrefsDisplayActionsPage = a.b.aes(29717);
        public static string PrefsDefaultAction = a.b.aes(29926);
        public static string PrefsCmdsComptabilserVersements = a.b.aes(29940);
        public static string PrefsInitTransactMantantWithSolde = a.b.aes(29905);
        public static string PrefsLicActivated = a.b.aes(29884);

        /// <summary>
        /// PV1 to PV5 name the five price levels. Callers that index by level depend on this order.
        /// </summary>
        public static string PV1 = a.b.aes(29835);
        public static string PV2 = a.b.aes(29839);
        public static string PV3 = a.b.aes(29827);
        public static string PV4 = a.b.aes(29831);
        public static string PV5 = a.b.aes(29851);
        /// <summary>
        /// QteColis (29855) and Qte (30061) are different labels for the two quantity kinds.
        /// </summary>
        public static string QteColis = a.b.aes(29855);
        public static string Qte = a.b.aes(30061);
        public static string UnauthorizedAction = a.b.aes(30048);
        public static string CodeScan = a.b.aes(30025);
        public static string TitleImport = a.b.aes(30041);
        public static string ConfigImported = a.b.aes(30037);
        public static string SynthesesImported = a.b.aes(30013);
        public static string ReprostPersoImported = a.b.aes(29952);
        public static string LogoImported = a.b.aes(30178);
        /// <summary>
        /// FtpServerNotUsed and ServerConnectionPb are separate errors. TitleFTP, TitleReachable
        /// and TitleNotReachable further down are their own texts too.
        /// </summary>
        public static string FtpServerNotUsed = a.b.aes(30159);
        public static string ServerConnectionPb = a.b.aes(30137);

        public static string MoveFile = a.b.aes(30254);
        public static string SuccessImport = a.b.aes(30269);
        public static string TitleConnection = a.b.aes(30225);
        public static string TitleDisconnectedState = a.b.aes(30442);
        public static string HttpRespUnsuccessful = a.b.aes(30454);
        public static string SuccessfulConnection = a.b.aes(30418);
        public static string DbxClientNull = a.b.aes(30391);
        public static string CheckConnection = a.b.aes(30341);
        /// <summary>
        /// SynchData, SynchronizationCancelled, OperationCancelled and ImportCancelled (further
        /// down) are four distinct cancellation and sync texts.
        /// </summary>
        public static string SynchData = a.b.aes(30558);
        public static string SynchronizationCancelled = a.b.aes(30478);



        public static string Synching = a.b.aes(30696);
        public static string OperationCancelled = a.b.aes(30708);
        public static string MarkSelAsNotSetMsg = a.b.aes(30683);

        public static string MarkAllAsNotSetMsg = a.b.aes(30642);
        /// <summary>
        /// Arguments from here fall into the 26000s, and each field still stands alone.
        /// </summary>
        public static string TitleFTP = a.b.aes(26732);
        public static string DataCleanedSuccesfully = a.b.aes(26720);
        public static string AllFilesDeletedSuccessfully = a.b.aes(26700);
        public static string TitleReachable = a.b.aes(26672);
        public static string TitleNotReachable = a.b.aes(26637);
        public static string ImportCancelled = a.b.aes(26862);
        public static string ChooseTaxe = a.b.aes(26869);
        public static string TitleMap = a.b.aes(26841);
        public static string MapPinNewTitle = a.b.aes(26847);


        /// <summary>
        /// TitleFournisseur, TitleClient and TitleClisFrns give three labels. TiersTypeEnum below
        /// has four members, and its All has no label in this group.
        /// </summary>
        public static string TitleFournisseur = a.b.aes(26793);
        public static string TitleClient = a.b.aes(26789);
        public static string TitleClisFrns = a.b.aes(26810);
        public static string ChooseOne = a.b.aes(26814);

        public static string ChooseLogo = a.b.aes(26764);
        public static string NoSelection = a.b.aes(26769);

        public static string InvalidFormat = a.b.aes(26979);

        public static string CanceledOrWrong = a.b.aes(26994);
        public static string TelNotDefined = a.b.aes(26940);
        /// <summary>
        /// TitleEnc and TitleDec are separate from popupTitleEnc and popupTitleDec further down
        /// (4627 and 4846), so the page and popup titles can differ.
        /// </summary>
        public static string TitleEnc = a.b.aes(26898);
        public static string TitleDec = a.b.aes(26902);
        /// <summary>
        /// TitleTransact shares 17744 with Transacts, and TitleListSyntheses shares 27055 with
        /// TitleSyntheses.
        /// </summary>
        public static string TitleTransact = a.b.aes(17744);
        /// <summary>
        /// TitlePiecetype, TitleTierstype, TitleChargementType, TitleTransacttype and TitleVisite
        /// each have their own argument, with none shared within this group.
        /// </summary>
        public static string TitlePiecetype = a.b.aes(27117);
        public static string TitleTierstype = a.b.aes(27130);
        public static string TitleChargementType = a.b.aes(27127);
        public static string TitleTransacttype = a.b.aes(27079);
        public static string TitleVisite = a.b.aes(27094);
        public static string TitleListSyntheses = a.b.aes(27055);
        public static string TitleSyntheses = a.b.aes(27055);
        public static string InvalidGeolocData = a.b.aes(27064);
        public static string UpdateMontantWithSolde = a.b.aes(27035);
        public static string PieceDeleted = a.b.aes(27205);
        public static string PbWhenDeletePiece = a.b.aes(27223);

        public static string StockUpdate = a.b.aes(27141);

        public static string InvalidTypeTiers = a.b.aes(27371);

        /// <summary>
        /// Found, NotFound and Multiple texts are defined for both products and third parties. Only
        /// TiersNotFound reuses an earlier argument.
        /// </summary>
        public static string ProduitFound = a.b.aes(27391);
        public static string ProduitNotFound = a.b.aes(27343);
        public static string MultipleProduitsFound = a.b.aes(27349);
        public static string TiersFound = a.b.aes(27313);
        public static string TiersNotFound = a.b.aes(16406);
        public static string MultipleTiersFound = a.b.aes(27279);

        public static string CantMakePhoneCall = a.b.aes(27286);


        /// <summary>
        /// ProvideFilename is followed by success texts for backup, restore, clean and compact,
        /// plus PbWhenCompact for compact failure. Each has its own argument.
        /// </summary>
        public static string ProvideFilename = a.b.aes(27507);
        public static string BackupDoneSuccessfully = a.b.aes(27486);
        public static string RestoreDoneSuccessfully = a.b.aes(27443);
        public static string PbWhenCompact = a.b.aes(27625);
        public static string BddCleanedSuccessfully = a.b.aes(27597);
        public static string BddCompactSuccessfully = a.b.aes(27604);


        /// <summary>
        /// Piece-type labels come in Abr/Full pairs keyed only by the name suffix. No field here
        /// links a pair to an EnumPieceType member, so that mapping lives wherever the labels are
        /// chosen. Fv (27547/27548) and Bs (27833/27834) use adjacent but different arguments.
        /// </summary>
        public static string PieceTypeAbrLabelFa = a.b.aes(27574);
        public static string PieceTypeFullLabelFa = a.b.aes(27531);
        public static string PieceTypeAbrLabelFv = a.b.aes(27547);
        public static string PieceTypeFullLabelFv = a.b.aes(27548);
        public static string PieceTypeAbrLabelAf = a.b.aes(27759);
        public static string PieceTypeFullLabelAf = a.b.aes(27744);
        public static string PieceTypeAbrLabelAc = a.b.aes(27762);
        public static string PieceTypeFullLabelAc = a.b.aes(27767);

        public static string PieceTypeAbrLabelBr = a.b.aes(27714);
        public static string PieceTypeFullLabelBr = a.b.aes(27719);
        public static string PieceTypeAbrLabelBL = a.b.aes(27728);
        public static string PieceTypeFullLabelBL = a.b.aes(27733);
        public static string PieceTypeAbrLabelBrf = a.b.aes(27695);
        public static string PieceTypeFullLabelBrf = a.b.aes(27683);
        public static string PieceTypeAbrLabelBrc = a.b.aes(27698);
        public static string PieceTypeFullLabelBrc = a.b.aes(27702);

        public static string PieceTypeAbrLabelDpf = a.b.aes(27650);
        public static string PieceTypeFullLabelDpf = a.b.aes(27654);
        public static string PieceTypeAbrLabelPc = a.b.aes(27670);
        public static string PieceTypeFullLabelPc = a.b.aes(27883);
        public static string PieceTypeAbrLabelBcf = a.b.aes(27899);
        public static string PieceTypeFullLabelBcf = a.b.aes(27903);
        public static string PieceTypeAbrLabelBcc = a.b.aes(27842);
        public static string PieceTypeFullLabelBcc = a.b.aes(27846);

        public static string PieceTypeAbrLabelBe = a.b.aes(27862);
        public static string PieceTypeFullLabelBe = a.b.aes(27819);
        public static string PieceTypeAbrLabelBs = a.b.aes(27833);
        public static string PieceTypeFullLabelBs = a.b.aes(27834);
        /// <summary>
        /// The loading and unloading pairs mix their own abbreviation arguments (27784 and 27791)
        /// with full labels shared from ChargementLabel and DechargementLabel.
        /// </summary>
        public static string PieceTypeAbrLabelChrg = a.b.aes(27784);
        public static string PieceTypeFullLabelChrg = a.b.aes(17848);
        public static string PieceTypeAbrLabelDechrg = a.b.aes(27791);
        public static string PieceTypeFullLabelDechrg = a.b.aes(18050);

        /// <summary>
        /// InvalidImportFoldername and ConfigFileNotSpecified are setup errors with distinct
        /// arguments. ConfigFileNotSpecified differs from InvalidFileConfigName above.
        /// </summary>
        public static string InvalidImportFoldername = a.b.aes(27778);

        public static string ConfigFileNotSpecified = a.b.aes(28024);

        public static string NoData = a.b.aes(27972);
        public static string NoDispoRemians = a.b.aes(27991);
        public static string NoDataToSynch = a.b.aes(27965);

        /// <summary>
        /// FolderDoesNotExist (28153) is separate from both LocalPhotoDirNotExist and
        /// RemoteFolderNotExist. Callers pick among them by context.
        /// </summary>
        public static string FolderDoesNotExist = a.b.aes(28153);
        public static string DataSynched = a.b.aes(28111);
        public static string ChackFtpParams = a.b.aes(28119);
        public static string PbWhenCreateFolder = a.b.aes(28060);
        public static string LicenseNotFound = a.b.aes(28274);

        /// <summary>
        /// NoDataSent, LicenseRequestSent and LicenseRequestNotSent report the request exchange.
        /// RequestRequired and OutOfScoup follow with their own arguments.
        /// </summary>
        public static string NoDataSent = a.b.aes(28249);
        public static string LicenseRequestSent = a.b.aes(28194);
        public static string LicenseRequestNotSent = a.b.aes(28189);
        public static string RequestRequired = a.b.aes(28385);
        public static string OutOfScoup = a.b.aes(28364);

        public static string InvalidGeolocDataCheckParams = a.b.aes(28377);

        /// <summary>
        /// MaterielGps, UnableToGetPosition and NullPosition are three separate location errors.
        /// InvalidGeolocDataCheckParams above is a fourth.
        /// </summary>
        public static string MaterielGps = a.b.aes(28483);
        public static string UnableToGetPosition = a.b.aes(28477);
        public static string NullPosition = a.b.aes(28435);

        /// <summary>
        /// ConfirmYes and ConfirmNo come from a.b.aes. ConfirmOk further down is a nameof field and
        /// holds the text "ConfirmOk".
        /// </summary>
        public static string ConfirmYes = a.b.aes(28641);
        public static string ConfirmNo = a.b.aes(28645);
        public static string CalcStockSucces = a.b.aes(28665);
        public static string WrongPwd = a.b.aes(28638);
        /// <summary>
        /// AdminModeRequired is followed by AdminAccountActive and AdminAccountDisconnected, which
        /// are separate from AdminAlreadyConnected and AdminAlreadyDeconnected above.
        /// </summary>
        public static string AdminModeRequired = a.b.aes(28583);
        public static string AdminAccountActive = a.b.aes(24686);
        public static string AdminAccountDisconnected = a.b.aes(24690);
        public static string InvalidOldPwd = a.b.aes(24667);
        public static string PwdSuccefullyChanged = a.b.aes(24639);

        public static string UndefinedTiersType = a.b.aes(24808);


        public static string CantLoadRequestData = a.b.aes(24816);
        public static string MustActivateApp = a.b.aes(24748);

        /// <summary>
        /// uuid is a lower-case field initialized like the texts around it. Its value is whatever
        /// a.b.aes returns for 24876.
        /// </summary>
        public static string uuid = a.b.aes(24876);



        /// <summary>
        /// MarkSelAsNotSent and MarkAllAsNotSent (24867 and 24845) are separate from
        /// MarkSelAsNotSetMsg and MarkAllAsNotSetMsg above (30683 and 30642).
        /// </summary>
        public static string MarkSelAsNotSent = a.b.aes(24867);
        public static string MarkAllAsNotSent = a.b.aes(24845);
        public static string SynchSelection = a.b.aes(25066);
        public static string SynchAll = a.b.aes(25079);
        public static string Synch = a.b.aes(25049);
        /// <summary>
        /// miSynchronize passes 25049, the same argument as Synch on the line above.
        /// </summary>
        public static string miSynchronize = a.b.aes(25049);
        public static string miCreateBl = a.b.aes(25044);
        public static string miMarkAsNotDeliv = a.b.aes(24993);
        public static string miSave = a.b.aes(24971);
        public static string DeleteAllItems = a.b.aes(24967);
        public static string Add = a.b.aes(24980);

        /// <summary>
        /// PrintEtalage and PrintBarCode are action texts. PrintTypeRptEtalage and
        /// PrintTypeRptCodeBarre below are report names with different arguments.
        /// </summary>
        public static string PrintEtalage = a.b.aes(25196);
        public static string PrintBarCode = a.b.aes(25201);
        public static string TrialVersionUnkownError = a.b.aes(25159);
        public static string LicenseExpired = a.b.aes(25180);
        /// <summary>
        /// Permissions, CameraPermissions, StoragePermissions and NeedPermissions are texts shown
        /// to the user. They are unrelated to the PermissionEnum members and the Perm* keys below.
        /// </summary>
        public static string Permissions = a.b.aes(25135);
        public static string CameraPermissions = a.b.aes(25147);
        public static string StoragePermissions = a.b.aes(25117);
        public static string NeedPermissions = a.b.aes(25331);
        /// <summary>
        /// LivraisonTitle shares 27733 with PieceTypeFullLabelBL.
        /// </summary>
        public static string LivraisonTitle = a.b.aes(27733);

        /// <summary>
        /// The command-delivery texts each take their own argument. CmdSynchMarkAsLiv and
        /// CmdSynchMarkAsNotLiv form a pair for the two directions.
        /// </summary>
        public static string CmdAlreadyLivMsg = a.b.aes(25450);
        public static string CmdSynchTitle = a.b.aes(25437);
        public static string CmdSynchMarkAsLiv = a.b.aes(25428);
        public static string CmdSynchMarkAsNotLiv = a.b.aes(25399);

        /// <summary>
        /// ChargementIconColor reuses the client colour (25579) and DechargementIconColor reuses
        /// the supplier colour (25571). Changing one of those lookups recolours both.
        /// </summary>
        public static string ClientTextIconColor = a.b.aes(25579);
        public static string FournisseurTextIconColor = a.b.aes(25571);
        /// <summary>
        /// CliFrnsTextIconColor (25595) has no twin, while the client and supplier colours are
        /// reused by the loading icons.
        /// </summary>
        public static string CliFrnsTextIconColor = a.b.aes(25595);
        public static string ChargementIconColor = a.b.aes(25579);
        public static string DechargementIconColor = a.b.aes(25571);
        public static string EncTextIconColor = a.b.aes(25587);
        public static string DecTextIconColor = a.b.aes(25547);
        public static string ListStyleText = a.b.aes(25539);
        public static string PhotoStyleText = a.b.aes(25561);
        /// <summary>
        /// From here on the Prefs* fields are stored-setting keys, and PrefsServer and
        /// PrefsDataStorage sit among display keys. The value stored under PrefsDataStorage is what
        /// callers compare with DataStorageFtp and DataStorageDbx.
        /// </summary>
        public static string PrefsDisplayPrintParams = a.b.aes(25567);
        public static string PrefsAppTheme = a.b.aes(25504);
        public static string PrefsServer = a.b.aes(25531);
        public static string PrefsDataStorage = a.b.aes(25520);
        public static string PrefsLogo = a.b.aes(25484);
        public static string PrefsRemoteDirectoryConfigsPath = a.b.aes(25475);

        /// <summary>
        /// The company header keys run from PrefsRaisonSociale to PrefsCompte2, followed by two
        /// print-format flags. Each has a distinct argument.
        /// </summary>
        public static string PrefsRaisonSociale = a.b.aes(25708);
        public static string PrefsLine2 = a.b.aes(25722);
        public static string PrefsAdresse = a.b.aes(25712);
        public static string PrefsTel = a.b.aes(25672);
        public static string PrefsFax = a.b.aes(25676);
        public static string PrefsEmail = a.b.aes(25664);
        public static string PrefsSiteWeb = a.b.aes(25670);
        public static string PrefsNis = a.b.aes(25694);
        public static string PrefsIdFisc = a.b.aes(25682);
        public static string PrefsNif = a.b.aes(25643);
        public static string PrefsRc = a.b.aes(25647);
        public static string PrefsAi = a.b.aes(25632);
        public static string PrefsCompte1 = a.b.aes(25637);
        public static string PrefsCompte2 = a.b.aes(25661);
        public static string PrefsRemoveDiacritics = a.b.aes(25653);
        public static string PrefsAlwaysPrintInUppercase = a.b.aes(25604);

        /// <summary>
        /// PrefsFooter1 to PrefsFooter3 are three separate keys, so each footer line is stored on
        /// its own.
        /// </summary>
        public static string PrefsPromotionEnabled = a.b.aes(25837);
        public static string PrefsFooter1 = a.b.aes(25852);
        public static string PrefsFooter2 = a.b.aes(25844);
        public static string PrefsFooter3 = a.b.aes(25804);
        public static string PrefsAlwaysPrintQteWithDecPoint = a.b.aes(25796);
        public static string PrefsDetailTemplateId = a.b.aes(25761);

        /// <summary>
        /// Each print model kind has its own default-model key, with separate keys for HTML piece
        /// and HTML transaction models. The matching report names are in the print report region
        /// below.
        /// </summary>
        public static string PrefsDefaultEtalageModelId = a.b.aes(25776);
        public static string PrefsDefaultPieceModelId = a.b.aes(25734);
        public static string PrefsDefaultPieceHtmlModelId = a.b.aes(25962);
        public static string PrefsDefaultTransactModelId = a.b.aes(25970);
        public static string PrefsDefaultTransactHtmlModelId = a.b.aes(25947);
        public static string PrefsDefaultChrgModelId = a.b.aes(25892);
        public static string PrefsDefaultCodeBarreModelId = a.b.aes(25865);
        public static string PrefsPrintTotals = a.b.aes(25873);

        /// <summary>
        /// PrefsTauxTimbre and PrefsMaxValueTimbre store two related settings under separate keys.
        /// Code reading one should not assume the other is set.
        /// </summary>
        public static string PrefsPrintHeader = a.b.aes(26093);
        public static string PrefsShowTotalUv = a.b.aes(26105);
        public static string PrefsTauxTimbre = a.b.aes(26101);
        public static string PrefsMaxValueTimbre = a.b.aes(26062);
        public static string PrefsIsStockManagementEnabled = a.b.aes(26079);
        public static string PrefsTypePieceDefault = a.b.aes(26024);

        /// <summary>
        /// The connection settings keys (port, timeout, user name, password) are separate from
        /// LicenseServerUserName and LicenseServerPwd further down.
        /// </summary>
        public static string PrefsAlwaysMinimizeGeneratedJsonFile = a.b.aes(26043);
        public static string PrefsDefaultPort = a.b.aes(26035);
        public static string PrefsTimeout = a.b.aes(25999);
        public static string PrefsUserName = a.b.aes(25991);
        public static string PrefsPassword = a.b.aes(26014);

        /// <summary>
        /// The remote import, export, photo and syntheses path keys parallel
        /// PrefsRemoteDirectoryConfigsPath and PrefsRemoteDirectoryReportsPath, which are declared
        /// elsewhere in this class.
        /// </summary>
        public static string PrefsPieceActiveTab = a.b.aes(26217);
        public static string PrefsRemoteDirectoryImportPath = a.b.aes(26214);
        public static string PrefsRemoteDirectoryExportPath = a.b.aes(26226);
        public static string PrefsRemoteDirectoryPhotoPath = a.b.aes(26191);
        public static string PrefsRemoteDirectorySynthesesPath = a.b.aes(26203);
        public static string PrefsMoveImportedData = a.b.aes(26150);
        public static string PrefsRemoveImportedData = a.b.aes(26121);
        public static string PrefsUseAnimation = a.b.aes(26138);
        public static string PrefsUseFocus = a.b.aes(26345);
        /// <summary>
        /// The product search switches come one key per searchable field: code, colis code, ref,
        /// barcode, supplementary code and designation. Third-party search has two further keys.
        /// </summary>
        public static string PrefsIsSearchByCodeProduitEnabled = a.b.aes(26336);
        public static string PrefsIsSearchByCodeColisIncluded = a.b.aes(26343);
        public static string PrefsIsSearchByRefProduitEnabled = a.b.aes(26365);
        public static string PrefsIsSearchByBcProduitEnabled = a.b.aes(26353);
        public static string PrefsIsSearchByCodeSuppProduitEnabled = a.b.aes(26359);
        public static string PrefsIsSearchByDesignProduitEnabled = a.b.aes(26317);
        public static string PrefsIsSearchByCodeTiersIncluded = a.b.aes(26306);
        public static string PrefsIsSearchByNomTiersIncluded = a.b.aes(26329);
        public static string PrefsDisplayPvs = a.b.aes(26332);
        public static string PrefsAlwaysAskForPieceType = a.b.aes(26281);
        public static string PrefsVisteAskForTypeTiers = a.b.aes(26303);
        public static string PrefsFastCreateAskPieceType = a.b.aes(26242);

        /// <summary>
        /// The auto-fill and display keys from here each use one argument. From
        /// PrefsAlwaysDisplayAddOptionsPiece on, the arguments drop into the 6000s.
        /// </summary>
        public static string PrefsAutoFillPiece = a.b.aes(26475);
        public static string PrefsAutoFillPieceAllType = a.b.aes(26489);
        public static string PrefsAlwaysShowDispoInfos = a.b.aes(26444);
        public static string PrefsUseQteColisIfProduitGereParColis = a.b.aes(26451);
        public static string PrefsDispAdvSrch = a.b.aes(26418);
        public static string PrefsPerformSearckByKw = a.b.aes(26382);
        public static string PrefsTiersDispAdvSrch = a.b.aes(26398);
        public static string PrefsTiersPerformSearckByKw = a.b.aes(26593);
        public static string PrefsBluetoothDeviceAddress = a.b.aes(26612);
        public static string PrefsAlwaysShowInvDetailEditPage = a.b.aes(26589);
        public static string PrefsAlwaysDisplayAddOptionsInv = a.b.aes(26553);
        public static string PrefsAlwaysShowPieceDetailEditPage = a.b.aes(26498);
        public static string PrefsAlwaysDisplayAddOptionsPiece = a.b.aes(6240);
        public static string PrefsPieceDisplayQtePadAfterInsert = a.b.aes(6223);
        public static string PrefsInvDisplayQtePadAfterInsert = a.b.aes(6224);
        public static string PrefsQaDisplayQtePadAfterSelect = a.b.aes(6179);
        public static string PrefsPieceQteOption = a.b.aes(6156);
        public static string PrefsInvQteOption = a.b.aes(6173);
        /// <summary>
        /// Strict-mode search keys exist per screen: inventory, piece, quick add, visit, products,
        /// third parties and transactions. Each screen's flag is stored separately.
        /// </summary>
        public static string PrefsInventaireStrictModeSearch = a.b.aes(6376);
        public static string PrefsPieceStrictModeSearchTiers = a.b.aes(6389);

        public static string PrefsQuickAddStrictModeSearchTiers = a.b.aes(6366);
        public static string PrefsIsQuickAddUseFamille = a.b.aes(6332);
        public static string PrefsIsQuickAddUseSousFamille = a.b.aes(6275);
        public static string PrefsIsQuickAddUseMarque = a.b.aes(6506);
        public static string PrefsIsQuickAddUseEmplacement = a.b.aes(6526);
        public static string PrefsIsQuickAddUseStatut = a.b.aes(6489);
        public static string PrefsVisiteStrictModeSearchTiers = a.b.aes(6445);

        public static string PrefsProduitsStrictMode = a.b.aes(6409);
        public static string PrefsTiersStrictMode = a.b.aes(6426);
        public static string PrefsTransactStrictModeSearchTiers = a.b.aes(6634);

        /// <summary>
        /// The map and location keys (distance, zoom, timeout, accuracy, search distance, traffic)
        /// are stored independently. PrefsDefaultMapType further down is yet another key.
        /// </summary>
        public static string PrefsToleratedDistance = a.b.aes(6600);
        public static string PrefsZoomLevel = a.b.aes(6618);
        public static string PrefsTimeoutGetCurrentPosition = a.b.aes(6612);
        public static string PrefsDesiredAccuracy = a.b.aes(6590);
        public static string PrefsSearchMaxDistance = a.b.aes(6542);
        public static string PrefsIsTrafficEnabled = a.b.aes(6544);
        /// <summary>
        /// The seller id, code and name are three keys, so they can drift apart if only one is
        /// written.
        /// </summary>
        public static string PrefsVendeurId = a.b.aes(6755);
        public static string PrefsVendeurCode = a.b.aes(6781);
        public static string PrefsVendeurNom = a.b.aes(6729);
        public static string PrefsDefaultModeId = a.b.aes(6722);
        public static string PrefsTransactDefaultModeId = a.b.aes(6736);
        /// <summary>
        /// PrefsDefaultModeId, PrefsTransactDefaultModeId and PrefsChargementDefaultModeId keep a
        /// separate default mode for pieces, transactions and loadings.
        /// </summary>
        public static string PrefsChargementDefaultModeId = a.b.aes(6689);

        public static string PrefsIsUseCached = a.b.aes(6665);
        public static string PrefsIsPhotoDataCompressed = a.b.aes(6661);

        /// <summary>
        /// The view-style keys are one per list: quick add, products, pieces, inventories and
        /// product finder.
        /// </summary>
        public static string PrefsQaViewStyle = a.b.aes(6891);
        public static string PrefsProdsViewStyle = a.b.aes(6894);
        public static string PrefsPceViewStyle = a.b.aes(6886);
        public static string PrefsInvViewStyle = a.b.aes(6908);
        public static string PrefsProdFdrViewStyle = a.b.aes(6898);

        public static string PrefsProdEditDisplayPhoto = a.b.aes(6858);
        public static string PrefsIsCodeClisRequired = a.b.aes(6850);
        public static string PrefsShowHistoPrice = a.b.aes(6871);
        public static string PrefsSecureSynch = a.b.aes(6820);
        public static string PrefsBackupBeforeImport = a.b.aes(6832);

        public static string PrefsProdInfosDisplayPhoto = a.b.aes(6789);
        public static string PrefsInvDetDisplayPhoto = a.b.aes(6813);
        public static string PrefsPceDetDisplayPhoto = a.b.aes(6804);

        /// <summary>
        /// The printer keys for type, port and IP address sit next to the code page and report-path
        /// keys. PrinterType below gives the enum that a stored type can map to.
        /// </summary>
        public static string PrefsSynthLastUpdateData = a.b.aes(7023);
        public static string PrefsDefaultCodePage = a.b.aes(7027);
        public static string PrefsPrinterType = a.b.aes(6979);
        public static string PrefsPrinterPort = a.b.aes(7007);
        public static string PrefsPrinterIpAddress = a.b.aes(6955);
        public static string PrefsRemoteDirectoryReportsPath = a.b.aes(6970);

        /// <summary>
        /// The photo keys store compression quality, custom size, maximum width and height, image
        /// quality and format separately.
        /// </summary>
        public static string PrefsPhotoCompressionQuality = a.b.aes(6919);
        public static string PrefsCustomPhotoSize = a.b.aes(7151);
        public static string PrefsPhotoMaximumSizeWitdh = a.b.aes(7167);
        public static string PrefsPhotoMaximumSizeHeight = a.b.aes(7109);
        public static string PrefsImageQuality = a.b.aes(7082);
        public static string PrefsImageFormat = a.b.aes(7097);
        public static string PrefsAlwaysAskEntityReadOnly = a.b.aes(7093);
        public static string PrefsNumberOfTapsRequired = a.b.aes(7069);

        public static string PrefsTaxesIsExpanded = a.b.aes(7264);
        public static string PrefsAlwaysAskForDeleteItem = a.b.aes(7280);
        public static string PrefsTotalIsExpanded = a.b.aes(7257);
        public static string PrefsDefaultMapType = a.b.aes(7209);
        /// <summary>
        /// PrefsCryptedPwd (7206) is a key name. DefaultCryptedPwd near the top (21955) is a
        /// separate field with its own argument.
        /// </summary>
        public static string PrefsCryptedPwd = a.b.aes(7206);
        public static string PrefsBddId = a.b.aes(7219);
        public static string PrefsLastTabName = a.b.aes(7177);
        public static string PrefsTiersExtendSearchOtherFields = a.b.aes(7173);
        public static string PrefsProdsExtendSearchOtherFields = a.b.aes(7191);
        #endregion


        #region Permissions

        /// <summary>
        /// Belongs with the permission keys described just below, although it is declared ahead of
        /// that comment.
        /// </summary>
        public static string PermAllowModifyInfosProds = a.b.aes(7417);
        /// <summary>
        /// Permission flag keys. Their values must match the keys used wherever permissions are
        /// stored or imported, or the checks read missing entries.
        /// </summary>
        public static string PermAllowModifyInfosTiers = a.b.aes(7375);
        public static string PermAllowModifySynchCmds = a.b.aes(7381);
        public static string PermAllowRemoveSynchTiers = a.b.aes(7352);
        public static string PermAllowRemoveSynchCmds = a.b.aes(7310);
        public static string PermAllowRemoveSynchEnttzFromQualatra = a.b.aes(7317);
        public static string PermShowPmp = a.b.aes(7541);

        /// <summary>
        /// These two fields carry the Prefs prefix but sit inside the Permissions region. Their
        /// position does not change how they are initialized.
        /// </summary>
        public static string PrefsPieceCreatePieceDefType = a.b.aes(7501);
        public static string PrefsQuickAddCreatePieceDefType = a.b.aes(7509);
        public static string PermCanCreateSpecialPieces = a.b.aes(7486);
        public static string PermCanCreateStockPieces = a.b.aes(7431);
        public static string PermCanCreateFiscPieces = a.b.aes(7658);
        public static string PermAllowModifyPrice = a.b.aes(7678);
        public static string PermEnableGestionMultiTarif = a.b.aes(7617);
        public static string PermIsMarkItemsAsNotSent = a.b.aes(7593);

        /// <summary>
        /// Check-proximity and save-location keys come in pairs for stock pieces, non-stock pieces,
        /// transactions and visits. That makes eight keys, each with its own argument.
        /// </summary>
        public static string PermPieceStockCheckProximite = a.b.aes(7612);
        public static string PermPieceStockSaveCurrentLocation = a.b.aes(7559);
        public static string PermPieceNonStockCheckProximite = a.b.aes(7781);
        public static string PermPieceNonStockSaveCurrentLocation = a.b.aes(7745);
        public static string PermTransactCheckProximite = a.b.aes(7712);
        public static string PermTransactSaveCurrentLocation = a.b.aes(7689);
        public static string PermVisiteCheckProximite = a.b.aes(7701);
        public static string PermVisiteSaveCurrentLocation = a.b.aes(7928);
        public static string PermAllowAddNewTiers = a.b.aes(7874);
        public static string PermAllowAddNewProduit = a.b.aes(7893);
        public static string PermAllowModifyTiersPosition = a.b.aes(7846);
        public static string PermCanEditAprovedEntities = a.b.aes(7809);

        /// <summary>
        /// PermCmdMaskAsLivree and PermCmdMaskAsNonLivree are two independent keys, so allowing one
        /// direction does not allow the other.
        /// </summary>
        public static string PermCmdMaskAsLivree = a.b.aes(7830);
        public static string PermCmdMaskAsNonLivree = a.b.aes(8038);
        public static string PermIsUpdateProdExtraInfos = a.b.aes(8011);
        public static string PermIsUpdateTiersExtraInfos = a.b.aes(8016);

        public static string PermRemoveApprovedChargDech = a.b.aes(7992);
        public static string PermCreateTransactDecWithoutTiers = a.b.aes(7936);
        #endregion

        /// <summary>
        /// Menu item texts begin here. miHidePhoto and miDisplayPhoto use arguments 8174 and 8177,
        /// and miListMode and miPhotoMode use different ones too.
        /// </summary>
        public static string miHidePhoto = a.b.aes(8174);
        public static string miDisplayPhoto = a.b.aes(8177);
        public static string miSelectAllText = a.b.aes(8131);
        public static string miDeselectAllText = a.b.aes(8148);
        public static string miCreateIndexes = a.b.aes(8122);
        public static string miValidate = a.b.aes(8067);
        public static string miListMode = a.b.aes(8091);
        public static string miPhotoMode = a.b.aes(8085);


        /// <summary>
        /// From miChrgImport on, the menu-text arguments are in the 4000s.
        /// </summary>
        public static string miChrgImport = a.b.aes(4206);

        public static string miPrint = a.b.aes(4170);
        public static string miApprove = a.b.aes(4165);
        public static string miCmdsImports = a.b.aes(4191);


        public static string miInfosProds = a.b.aes(4153);
        public static string miConnect = a.b.aes(4150);
        public static string miDisconnect = a.b.aes(4124);


        /// <summary>
        /// miAddTiers is separate from PermAllowAddNewTiers, which is a permission key and not a
        /// menu text.
        /// </summary>
        public static string miAddTiers = a.b.aes(4331);

        /// <summary>
        /// Menu and swipe item texts reuse other lookups. miSettings matches Parameters, miAdd
        /// matches Add, and siEdit/siShow/siDelete/siCreateBl/siInfos match
        /// miEdit/miDisplay/miDeleteItem/miCreateBl/InfosTitle.
        /// </summary>
        public static string miSettings = a.b.aes(17670);
        public static string miMarkAsUnedited = a.b.aes(4351);
        public static string miMarkAllAsUnedited = a.b.aes(4295);
        public static string miImport = a.b.aes(4258);
        public static string miEdit = a.b.aes(4286);
        public static string miVersement = a.b.aes(4233);
        public static string miAutoFill = a.b.aes(4227);
        public static string miClone = a.b.aes(4245);
        public static string miAdd = a.b.aes(24980);
        public static string miTransfBl = a.b.aes(4463);
        public static string miCalcStock = a.b.aes(4465);
        public static string miSort = a.b.aes(4419);
        public static string miAddDechg = a.b.aes(4441);
        public static string miDeleteItem = a.b.aes(4396);
        public static string miDisplay = a.b.aes(4390);
        public static string miAddPiece = a.b.aes(4401);
        public static string miVider = a.b.aes(4355);
        public static string miEditQte = a.b.aes(4377);

        public static string miRefresh = a.b.aes(4584);
        public static string miSynchSynth = a.b.aes(4581);
        public static string miAddTransact = a.b.aes(4545);
        public static string miUpdateTiersList = a.b.aes(4521);
        // The products list's update item, no hidden twin.
        public static string miUpdateProdList = nameof(miUpdateProdList);
        public static string miCall = a.b.aes(4543);
        public static string miAddEnc = a.b.aes(4535);
        public static string miAddDec = a.b.aes(4508);
        public static string miCalcSitu = a.b.aes(4708);
        public static string miCalcSituSelect = a.b.aes(4686);
        public static string miCalcSituDispl = a.b.aes(4645);
        public static string miSituationTitle = a.b.aes(4633);
        /// <summary>
        /// As a nameof field, miSynchPhotos holds the text "miSynchPhotos". Renaming the field
        /// changes the string, as it does for miActions and miShare.
        /// </summary>
        public static string miSynchPhotos = nameof(miSynchPhotos);
        public static string miActions = nameof(miActions);
        public static string miShare = nameof(miShare);
        /// <summary>
        /// popupTitleEnc and popupTitleDec are separate from TitleEnc and TitleDec above, as noted
        /// there.
        /// </summary>
        public static string popupTitleEnc = a.b.aes(4627);
        public static string popupTitleDec = a.b.aes(4846);
        public static string siEdit = a.b.aes(4286);
        public static string siRestore = a.b.aes(4860);
        public static string siShow = a.b.aes(4390);
        public static string siDelete = a.b.aes(4396);
        public static string siSynch = a.b.aes(4854);
        public static string siCreateBl = a.b.aes(25044);
        /// <summary>
        /// siCancel, siRevoke, siSelect and siDeselect have their own arguments, unlike the swipe
        /// items that reuse menu texts.
        /// </summary>
        public static string siCancel = a.b.aes(4814);
        public static string siRevoke = a.b.aes(4806);
        public static string siInfos = a.b.aes(18980);
        public static string siSelect = a.b.aes(4830);
        public static string siDeselect = a.b.aes(4780);

        /// <summary>
        /// SortTitle is a single text. The sort field and direction are stored under
        /// PrefsPrintSortField and PrefsPrintSortType.
        /// </summary>
        public static string SortTitle = a.b.aes(4772);

        /// <summary>
        /// PrefsLicenseContent and PrefsRequestContent are adjacent keys with different arguments
        /// (4792 and 4784).
        /// </summary>
        public static string PrefsLicenseContent = a.b.aes(4792);
        public static string PrefsRequestContent = a.b.aes(4784);

        /// <summary>
        /// The three license-server fields are plain public statics like every other field here.
        /// Any code can read or reassign them, and a reassignment is seen everywhere afterwards.
        /// </summary>
        public static string LicenseServerAddress = a.b.aes(4744);
        public static string LicenseServerUserName = a.b.aes(4763);
        public static string LicenseServerPwd = a.b.aes(4985);

        /// <summary>
        /// The local path fields each take their own argument. The log import and log export paths
        /// are separate from the data import and export paths.
        /// </summary>
        public static string PhotoLocalPath = a.b.aes(4932);
        public static string ConfigsLocalPath = a.b.aes(4957);
        public static string LocalDirectoryLogImportPath = a.b.aes(4949);
        public static string LocalDirectoryLogExportPath = a.b.aes(4897);
        public static string LocalDirectoryExportPath = a.b.aes(4925);
        public static string LocalDirectoryImportPath = a.b.aes(4917);
        public static string PrefsActivationCode = a.b.aes(4983);

        /// <summary>
        /// Tolerance for decimal comparisons. Two amounts whose difference is below 0.0009 are
        /// treated as equal, for example 10.0004 against 10.0000.
        /// </summary>
        public static decimal Epsilon = 0.0009M;

        /// <summary>
        /// The literal is a float, so the double holds the float's nearest value, about
        /// 0.000899999984, not exactly 0.0009. Comparisons at the boundary can differ from the
        /// decimal Epsilon.
        /// </summary>
        public static double EpsilonDouble = 0.0009f;

        /// <summary>
        /// EmptyList, phArticle and phTotal sit with phQte. Only phQte reuses another field's
        /// argument.
        /// </summary>
        public static string EmptyList = a.b.aes(4877);
        public static string phArticle = a.b.aes(4886);
        /// <summary>
        /// phQte shares 30061 with Qte, and PieceVersement shares 4233 with miVersement.
        /// </summary>
        public static string phQte = a.b.aes(30061);
        public static string phTotal = a.b.aes(5102);

        /// <summary>
        /// IdSearchMultipleItemsFound and IdSearchNoItemFound are generic search results, separate
        /// from the product and third-party Found texts above.
        /// </summary>
        public static string IdSearchMultipleItemsFound = a.b.aes(5092);
        public static string IdSearchNoItemFound = a.b.aes(5064);
        public static string LightTheme = a.b.aes(5060);
        public static string DarkTheme = a.b.aes(5082);

        #region Print report name
        /// <summary>
        /// The print report names are one per EnumPrintContext kind, with extra HTML variants for
        /// pieces and transactions.
        /// </summary>
        public static string PrintTypeRptPiece = a.b.aes(5075);
        public static string PrintTypeRptHtmlPiece = a.b.aes(5033);
        public static string PrintTypeRptHtmlTransact = a.b.aes(5027);
        public static string PrintTypeRptChrg = a.b.aes(5054);
        public static string PrintTypeRptEtalage = a.b.aes(5045);
        public static string PrintTypeRptCodeBarre = a.b.aes(5005);
        public static string PrintTypeRptTransact = a.b.aes(4999);

        /// <summary>
        /// ActionParam is declared inside the print region but is a navigation key like the others
        /// above.
        /// </summary>
        public static string ActionParam = a.b.aes(5022);
        #endregion

        /// <summary>
        /// AppHasntRequiredPermission is a text, separate from both NeedPermissions and the
        /// PermissionEnum values.
        /// </summary>
        public static string AppHasntRequiredPermission = a.b.aes(5226);
        public static string SendThisCode = a.b.aes(5187);


        public static string RptPersoRemoteFolderNotExist = a.b.aes(5158);
        public static string LogoNotfound = a.b.aes(5150);

        /// <summary>
        /// MustConnectFirst, RequestNotExist and LicReActivationMsgCode each have their own
        /// argument.
        /// </summary>
        public static string MustConnectFirst = a.b.aes(5344);
        public static string RequestNotExist = a.b.aes(5333);
        public static string LicReActivationMsgCode = a.b.aes(5263);

        /// <summary>
        /// Piece total labels run from the initial total before discount down to the balances. Only
        /// PieceVersement reuses an argument.
        /// </summary>
        public static string PieceTotalHtInit = a.b.aes(5276);
        public static string PieceRistPourcent = a.b.aes(5271);

        public static string PieceRist = a.b.aes(5487);
        public static string PieceRistTtc = a.b.aes(5497);
        public static string PieceTotalHt = a.b.aes(5490);
        public static string PieceTotalTva = a.b.aes(5495);
        public static string PieceTotalTtc = a.b.aes(5451);
        public static string PieceTimbre = a.b.aes(5455);
        public static string PieceNet = a.b.aes(5444);
        public static string PieceVersement = a.b.aes(4233);
        public static string PieceSoldeGlobal = a.b.aes(5464);
        public static string PieceNouvSolde = a.b.aes(5460);
        public static string PieceAncSolde = a.b.aes(5408);
        // Members with no hidden twin: each holds its own name.
        public static string FilterDispoNonExpirer = nameof(FilterDispoNonExpirer);
        public static string FilterDispoExpirer = nameof(FilterDispoExpirer);
        public static string CmdEnCours = nameof(CmdEnCours);
        public static string CmdTerminee = nameof(CmdTerminee);
        public static string Debiteur = nameof(Debiteur);
        public static string Crediteur = nameof(Crediteur);
        public static string Solde = nameof(Solde);
        public static string TiersNew = nameof(TiersNew);
        public static string TiersEnCours = nameof(TiersEnCours);
        public static string Pris = nameof(Pris);
        public static string Refuse = nameof(Refuse);
        public static string Selectionnee = nameof(Selectionnee);
        public static string NonSelectionnee = nameof(NonSelectionnee);
        public static string Revisite = nameof(Revisite);
        public static string NonRevisite = nameof(NonRevisite);
        /// <summary>
        /// As a nameof field, StorageInternal holds the text "StorageInternal". It is not a const
        /// like DataStorageFtp and DataStorageDbx, so reading it does start type initialization.
        /// </summary>
        public static string StorageInternal = nameof(StorageInternal);
        /// <summary>
        /// Each default remote directory holds its own field name, for example
        /// DefaultRemoteDirectoryPhoto holds "DefaultRemoteDirectoryPhoto". Renaming the field
        /// changes the default folder name too.
        /// </summary>
        public static string DefaultRemoteDirectoryConfigs = nameof(DefaultRemoteDirectoryConfigs);
        public static string DefaultRemoteDirectoryImport = nameof(DefaultRemoteDirectoryImport);
        public static string DefaultRemoteDirectoryExport = nameof(DefaultRemoteDirectoryExport);
        public static string DefaultRemoteDirectoryPhoto = nameof(DefaultRemoteDirectoryPhoto);
        public static string DefaultRemoteDirectoryReports = nameof(DefaultRemoteDirectoryReports);
        public static string DefaultRemoteDirectorySyntheses = nameof(DefaultRemoteDirectorySyntheses);
        /// <summary>
        /// ISEMPTY holds the text "ISEMPTY". Comparing against it is an ordinary string comparison.
        /// </summary>
        public static string ISEMPTY = nameof(ISEMPTY);
        // Read by Infrastructure services, no hidden twin: each holds its own name; FilePattern matches every file.
        public static string FilePattern = "*";
        /// <summary>
        /// ProceesEnded keeps its spelling in its value, so it holds "ProceesEnded".
        /// </summary>
        public static string ProceesEnded = nameof(ProceesEnded);
        // The backup files' extension, the one PopBackupsPage lists.
        public static string ExtBackupDatabaseFilename = ".bak";
        /// <summary>
        /// bddName, InvFilename and TiersJsonFilename hold their own identifiers and carry no
        /// extension. A caller needing one appends it.
        /// </summary>
        public static string bddName = nameof(bddName);
        public static string InvFilename = nameof(InvFilename);
        public static string TiersJsonFilename = nameof(TiersJsonFilename);
        public static string TransactionsSynchSucc = nameof(TransactionsSynchSucc);
        public static string OperationFailedWithReason = nameof(OperationFailedWithReason);
        public static string DataStorageFlavorNoSupported = nameof(DataStorageFlavorNoSupported);
        public static string ReportsVarHtmlPieceExtension = nameof(ReportsVarHtmlPieceExtension);
        public static string ReportsVarHtmlTransactionExtension = nameof(ReportsVarHtmlTransactionExtension);
        /// <summary>
        /// ConfirmOk holds "ConfirmOk" and does not come from a.b.aes like ConfirmYes and
        /// ConfirmNo.
        /// </summary>
        public static string ConfirmOk = nameof(ConfirmOk);
        // Read by the Droid FileHelper (the local logo's file name), no hidden twin.
        public static string LogoName = nameof(LogoName);
        // Prefs keys of the vendor licence FTP (ApiService), no hidden twin.
        public static string PrefsLicFtpHost = nameof(PrefsLicFtpHost);
        public static string PrefsLicFtpUser = nameof(PrefsLicFtpUser);
        public static string PrefsLicFtpPassword = nameof(PrefsLicFtpPassword);
        // Used by the view models, no hidden twin: each holds its own name (the three SrcPiece*
        // are command parameters, so const).
        public const string SrcPieceAll = nameof(SrcPieceAll);
        public const string SrcPieceSelected = nameof(SrcPieceSelected);
        public const string SrcPieceAllFilter = nameof(SrcPieceAllFilter);
        /// <summary>
        /// OnlyCodeSearchSet and AdvSrchNotEnabled are static nameof fields, so each holds its own
        /// name.
        /// </summary>
        public static string OnlyCodeSearchSet = nameof(OnlyCodeSearchSet);
        public static string AdvSrchNotEnabled = nameof(AdvSrchNotEnabled);
        /// <summary>
        /// The icon names are consts, so they can appear in attributes and switch cases. Each one's
        /// value is its own identifier, for example "MatComIcons_AddToSite".
        /// </summary>
        public const string MatComIcons_AddToSite = nameof(MatComIcons_AddToSite);
        public const string Fluent_Add_12_Regular = nameof(Fluent_Add_12_Regular);
        public const string MatComIcons_Phone = nameof(MatComIcons_Phone);
        public const string MatComIcons_Lens = nameof(MatComIcons_Lens);
        public const string FLUENT_BOX_MULTIPLE_16_REGULAR = nameof(FLUENT_BOX_MULTIPLE_16_REGULAR);
        public const string FONT_AWSOM_DELIVERY = nameof(FONT_AWSOM_DELIVERY);
        public const string FONT_AWSOM_HOME = nameof(FONT_AWSOM_HOME);
        #region Enums


        /// <summary>
        /// No explicit values: members are numbered from 0 in declaration order. Inserting or
        /// reordering members changes any persisted or serialized integer.
        /// </summary>
        public enum ActionToDoOnExistingFiles
        {
            /// <summary>
            /// ThrowException is 0, so an unset ActionToDoOnExistingFiles means ThrowException.
            /// OverwriteDifferentChecksum is 7.
            /// </summary>
            ThrowException,
            SkipAll,
            OverwriteAll,
            OverwriteOlder,
            OverwriteDifferentSize,
            ResumeIfPossible,
            Rename,
            OverwriteDifferentChecksum
        }

        public enum AppDirs
        {
            /// <summary>
            /// IntAppDir is 0, ExtPrivDir 1 and ExtPubDir 2.
            /// </summary>
            IntAppDir,
            ExtPrivDir,
            ExtPubDir
        }

        /// <summary>
        /// Values are the character codes 'A'=65, 'B'=66 and 'C'=67. Casting a member to char gives
        /// the letter directly.
        /// </summary>
        public enum BarcodeCode
        {
            CODE_A = (int)'A',
            CODE_B = (int)'B',
            CODE_C = (int)'C'
        }

        /// <summary>
        /// Each member's value is a character code from 'A'=65 (UPC_A) to 'N'=78
        /// (GS1_DATABAR_EXPANDED). The letter is the value, so changing the mapping changes the
        /// output byte.
        /// </summary>
        public enum BarcodeType
        {
            UPC_A = (int)'A',
            UPC_E = (int)'B',
            JAN13_EAN13 = (int)'C',
            JAN8_EAN8 = (int)'D',
            CODE39 = (int)'E',
            ITF = (int)'F',
            CODABAR_NW_7 = (int)'G',
            CODE93 = (int)'H',
            CODE128 = (int)'I',
            GS1_128 = (int)'J',
            GS1_DATABAR_OMNIDIRECTIONAL = (int)'K',
            GS1_DATABAR_TRUNCATED = (int)'L',
            GS1_DATABAR_LIMITED = (int)'M',
            GS1_DATABAR_EXPANDED = (int)'N'
        }

        public enum Context
        {
            /// <summary>
            /// Piece is 0 and so is the default. Tiers is the last member, at 5.
            /// </summary>
            Piece,
            Chargement,
            Inv,
            ExportData,
            Prods,
            Tiers
        }

        /// <summary>
        /// Numbered from 0 in order, with All=8 and None=9. Adding a member before them shifts
        /// both.
        /// </summary>
        public enum DataToSynch
        {
            Chargement,
            Dechargement,
            Piece,
            Invenatires,
            Transactions,
            Tiers,
            Visite,
            Produits,
            All,
            None
        }

        public enum DataToGet
        {
            /// <summary>
            /// All is 0, so an unset DataToGet means all data. Chargements is 4.
            /// </summary>
            All,
            Nomonclature,
            Tiers,
            Commandes,
            Chargements
        }


        public enum DefaultAction
        {
            /// <summary>
            /// Piece is 0, QuickAdd is 3. A stored default action of 4 or more has no matching
            /// member.
            /// </summary>
            Piece,
            Transact,
            Visite,
            QuickAdd
        }

        /// <summary>
        /// Explicit numbers, with a gap from 15 to 22. Chargement is 23 and Dechargement is 24.
        /// Stored piece types rely on these numbers, so never renumber existing members. New ones
        /// should take unused numbers.
        /// </summary>
        public enum EnumPieceType
        {
            /// <summary>
            /// No member has the value 0, so default(EnumPieceType) holds an unnamed value whose
            /// ToString() returns "0". Enum.IsDefined returns false for it, as it does for 21 and
            /// 22.
            /// </summary>
            FactureAchat = 1,
            FactureVente = 2,
            AvoirFournisseur = 3,
            AvoirClient = 4,
            Reception = 5,
            Livraison = 6,
            RetFournisseur = 7,
            RetClient = 8,
            DmdProfFrns = 9,
            ProformaClient = 10,
            CommandeFournisseur = 11,
            CommandeClient = 12,
            BonEntree = 13,
            BonSortie = 14,
            RetourInvendu = 15,
            StockInitial = 16,
            Transfert = 17,
            TransfertRetVide = 18,
            TransfertRetourDepot = 19,
            RetourAvoirFinancierFrn = 20,
            Chargement = 23,
            /// <summary>
            /// The trailing comma after Dechargement is allowed by C# and adds no member.
            /// </summary>
            Dechargement = 24,

        }

        public enum EnumPrintContext
        {
            /// <summary>
            /// Doc is 0, Transact is 4. Each value picks a print kind whose report name is in the
            /// print region above.
            /// </summary>
            Doc,
            Chrg,
            Etalage,
            BarCode,
            Transact
        }

        public enum FileFormat
        {
            /// <summary>
            /// Html is 0, Text 1, PDf 2.
            /// </summary>
            Html,
            Text,
            PDf
        }

        public enum FilterContext
        {
            /// <summary>
            /// Produits is 0 and DetInv is 10.
            /// </summary>
            Produits,
            Pieces,
            Trans,
            Tiers,
            Visites,
            Stats,
            Invs,
            QuickAdd,
            Chargs,
            Cmds,
            DetInv
        }

        public enum HolderType
        {
            /// <summary>
            /// img is 0, bc 1, str 2, qrCode 3.
            /// </summary>
            img,
            bc,
            str,
            qrCode
        }

        public enum InvImportQteOption
        {
            /// <summary>
            /// Copy is 0, Unedit 1, One 2.
            /// </summary>
            Copy,
            Unedit,
            One
        }

        public enum MenuEntry
        {
            /// <summary>
            /// Home is 0 and Login is 17. Inserting a member shifts every later one.
            /// </summary>
            Home,
            Chargement,
            License,
            About,
            Piece,
            Commandes,
            QuickAdd,
            InfosProduit,
            Stock,
            Inventaires,
            Tiers,
            TiersMap,
            Visites,
            Transact,
            Stats,
            Advanced,
            Parameters,
            Login
        }

        public enum NotifType
        {
            /// <summary>
            /// NtSuccess is 0 and Debug is 5.
            /// </summary>
            NtSuccess,
            NtProblem,
            NtNormal,
            NtExit,
            Warning,
            Debug
        }

        public enum PermissionEnum
        {
            /// <summary>
            /// Calendar is 0 and Speech is 11. The three members after the blank line continue at
            /// 12, 13 and 14.
            /// </summary>
            Calendar,
            Camera,
            Contacts,
            Geolocation,
            Microphone,
            Phone,
            Photos,
            Reminders,
            Sensors,
            Sms,
            Storage,
            Speech,

            LocationAlways,
            LocationWhenInUse,
            MediaLibrary
        }

        public enum PrinterType
        {
            /// <summary>
            /// BluetoothPrinter is 0, NetworkPrinter 1, FilePrinter 2.
            /// </summary>
            BluetoothPrinter,
            NetworkPrinter,
            FilePrinter
        }

        /// <summary>
        /// Starts at the character '0' (48) and counts up, so Percent15=49, Percent25=50 and
        /// Percent30=51. Casting to char gives '0' to '3'.
        /// </summary>
        public enum QRCodeCorrection
        {
            Percent7 = '0',
            Percent15,
            Percent25,
            Percent30
        }

        /// <summary>
        /// Model1 is '1' (49) and Model2 is '2' (50).
        /// </summary>
        public enum QRCodeModel
        {
            Model1 = '1',
            Model2
        }

        /// <summary>
        /// Tiny=2, Small=3, Normal=4, Large=5.
        /// </summary>
        public enum QRCodeSize
        {
            /// <summary>
            /// Values 0 and 1 have no member, so default(QRCodeSize) is not a named size.
            /// </summary>
            Tiny = 2,
            Small,
            Normal,
            Large
        }

        /// <summary>
        /// Numbered 0 to 2 in order. Stored preference values map back by position.
        /// </summary>
        public enum QteOption
        {
            QoAdd,
            QoOverwrite,
            QoNone
        }

        public enum SearchContext
        {
            /// <summary>
            /// ScTiers is 0, ScProduit 1.
            /// </summary>
            ScTiers,
            ScProduit
        }

        public enum Sorted
        {
            /// <summary>
            /// ASC is 0 and is also the default, DESC is 1.
            /// </summary>
            ASC,
            DESC
        }

        public enum SrcPieceTypeCall
        {
            /// <summary>
            /// Piece is 0, QuickAdd 1. This enum sits apart from the SrcPiece* string consts.
            /// </summary>
            Piece,
            QuickAdd
        }

        /// <summary>
        /// Bit flags: each source takes its own power of two. All is their union,
        /// 1+2+4+8+16+32+64=127. A new source needs the next free bit (128) and must be added to
        /// All.
        /// </summary>
        [Flags]
        public enum SrcSynch
        {
            /// <summary>
            /// Piece | Tiers gives 1 + 16 = 17, and ToString() on it returns "Piece, Tiers". The
            /// value 0 has no name, so an unset SrcSynch selects no source.
            /// </summary>
            Piece = 1,
            Transact = 2,
            Invs = 4,
            Visites = 8,
            Tiers = 16,
            Produits = 32,
            Charg = 64,
            All = Piece | Transact | Invs | Visites | Tiers | Produits | Charg
        }

        /// <summary>
        /// Marked as flags but used as distinct styles. SimpleOneColumn is 0, so
        /// HasFlag(SimpleOneColumn) is always true and cannot detect it. Compare with equality
        /// instead. The other values are 2, 4 and 8.
        /// </summary>
        [Flags]
        public enum StyleListing
        {
            SimpleOneColumn = 0,
            SimpleTwoColumns = 2,
            PhotoOneColumn = 4,
            PhotoTwoColumns = 8,
            // The list styles the pages offer (flags: ListingBasePage keeps those whose bits are in
            // a page's ListingStyles); QuikAdd, ProduitListing and invent are their pages' sets.
            T1T2 = 1 << 4,
            P1T2 = 1 << 5,
            I2P1T1 = 1 << 6,
            Grid = 1 << 7,
            Clean = 1 << 8,
            GridClean = 1 << 9,
            Row = 1 << 10,
            Min = 1 << 11,
            ListingTransactionView = 1 << 12,
            ManagePieceEd = 1 << 13,
            LigneList = 1 << 14,
            Cell2Column = 1 << 15,
            Cells2IconColumn = 1 << 16,
            /// <summary>
            /// ProduitListing is 16384 + 32768 + 65536 = 114688, the product list styles.
            /// </summary>
            ProduitListing = LigneList | Cell2Column | Cells2IconColumn,
            List12 = 1 << 17,
            Card04 = 1 << 18,
            Card08 = 1 << 19,
            /// <summary>
            /// QuikAdd is 131072 + 262144 + 524288 = 917504.
            /// </summary>
            QuikAdd = List12 | Card04 | Card08,
            LinearCard = 1 << 20,
            LinearCardRounded = 1 << 21,
            GridCard = 1 << 22,
            box2 = 1 << 23,
            list2 = 1 << 24,
            /// <summary>
            /// The highest bit used is 1 &lt;&lt; 25. New styles can take 1 &lt;&lt; 26 through 1
            /// &lt;&lt; 30, but 1 &lt;&lt; 31 would make the int value negative.
            /// </summary>
            collectedBox = 1 << 25,
            /// <summary>
            /// invent is 8388608 + 16777216 + 33554432 = 58720256, the three inventory styles.
            /// </summary>
            invent = box2 | list2 | collectedBox
        }

        public enum SynchType
        {
            /// <summary>
            /// Clean is 0 and Update is 1, so an unset SynchType means Clean.
            /// </summary>
            Clean,
            Update
        }

        /// <summary>
        /// Numbered 0 to 2. A saved theme preference stored as an integer depends on this order.
        /// </summary>
        public enum Themes
        {
            Light,
            Dark,
            Blue
        }

        /// <summary>
        /// All is 0, so a default-initialized value means every third-party type.
        /// </summary>
        public enum TiersTypeEnum
        {
            All,
            Frns,
            Clis,
            ClisFrns
        }

        public enum ToastPos
        {
            /// <summary>
            /// Top is 0 and is the default, Bottom is 1.
            /// </summary>
            Top,
            Bottom
        }

        /// <summary>
        /// All is 0, so an unset value means both cash-in and cash-out.
        /// </summary>
        public enum TransactType
        {
            All,
            Enc,
            Dec
        }
        #endregion
    }
}
