using System.Collections.Generic;

namespace Qualatra
{
    /// <summary>
    /// List the pages and their key to navigate
    /// </summary>
    public static class Pages
    {
        /// <summary>
        /// NavigationPage
        /// </summary>
        public static string NavigationPage = "NavigationPage";

        /// <summary>
        /// DashboardPage
        /// </summary>
        public static string DashboardPage = "DashboardPage";

        /// <summary>
        /// ProduitsListingPage
        /// </summary>
        public static string ProduitsListingPage = "ProduitsListingPage";

        /// <summary>
        /// ProduitInfosPage
        /// </summary>
        public static string ProduitInfosPage = "ProduitInfosPage";

        /// <summary>
        /// ProduitEditPage
        /// </summary>
        public static string ProduitEditPage = "ProduitEditPage";

        /// <summary>
        /// ProduitFinderPage
        /// </summary>
        public static string ProduitFinderPage = "ProduitFinderPage";

        /// <summary>
        /// PieceJournalPage
        /// </summary>
        public static string PieceJournalPage = "PieceJournalPage";

        /// <summary>
        /// PieceEditPage
        /// </summary>
        public static string PieceEditPage = "PieceEditPage";

        /// <summary>
        /// PieceShowPage
        /// </summary>
        public static string PieceShowPage = "PieceShowPage";

        /// <summary>
        /// PieceDetailEditPage
        /// </summary>
        public static string PieceDetailEditPage = "PieceDetailEditPage";

        /// <summary>
        /// ChargementShowPage
        /// </summary>
        public static string ChargementShowPage = "ChargementShowPage";

        /// <summary>
        /// ChargementEditPage
        /// </summary>
        public static string ChargementEditPage = "ChargementEditPage";

        /// <summary>
        /// TiersListingPage
        /// </summary>
        public static string TiersListingPage = "TiersListingPage";

        /// <summary>
        /// TiersMapPage
        /// </summary>
        public static string TiersMapPage = "TiersMapPage";

        /// <summary>
        /// TiersFinderPage
        /// </summary>
        public static string TiersFinderPage = "TiersFinderPage";

        /// <summary>
        /// TiersEditPage
        /// </summary>
        public static string TiersEditPage = "TiersEditPage";

        /// <summary>
        /// TiersShowPage
        /// </summary>
        public static string TiersShowPage = "TiersShowPage";

        /// <summary>
        /// VisiteShowPage
        /// </summary>
        public static string VisiteShowPage = "VisiteShowPage";

        /// <summary>
        /// TransactionShowPage
        /// </summary>
        public static string TransactionShowPage = "TransactionShowPage";

        /// <summary>
        /// InventaireShowPage
        /// </summary>
        public static string InventaireShowPage = "InventaireShowPage";

        /// <summary>
        /// InventaireDetailShowPage
        /// </summary>
        public static string InventaireDetailShowPage = "InventaireDetailShowPage";

        /// <summary>
        /// InventaireEdit
        /// </summary>
        public static string InventaireEdit = "InventaireEdit";

        /// <summary>
        /// InventaireDetail
        /// </summary>
        public static string InventaireDetail = "InventaireDetail";

        /// <summary>
        /// InventaireDetailLineEdit
        /// </summary>
        public static string InventaireDetailLineEdit = "InventaireDetailLineEdit";

        /// <summary>
        /// TransactionEditPage
        /// </summary>
        public static string TransactionEditPage = "TransactionEditPage";

        /// <summary>
        /// CommandsJournalPage
        /// </summary>
        public static string CommandsJournalPage = "CommandsJournalPage";

        /// <summary>
        /// AboutPage
        /// </summary>
        public static string AboutPage = "AboutPage";

        /// <summary>
        /// PopBackupsPage
        /// </summary>
        public static string PopBackupsPage = "PopBackupsPage";

        /// <summary>
        /// PopInventaireImportParamsPage
        /// </summary>
        public static string PopInventaireImportParamsPage = "PopInventaireImportParamsPage";

        /// <summary>
        /// SynthesesPage
        /// </summary>
        public static string SynthesesPage = "SynthesesPage";

        /// <summary>
        /// SynthesesMenuPage
        /// </summary>
        public static string SynthesesMenuPage = "SynthesesMenuPage";

        /// <summary>
        /// ChargementJournalPage
        /// </summary>
        public static string ChargementJournalPage = "ChargementJournalPage";

        /// <summary>
        /// SettingsPage
        /// </summary>
        public static string SettingsPage = "SettingsPage";

        /// <summary>
        /// SynchPage
        /// </summary>
        public static string SynchPage = "SynchPage";

        /// <summary>
        /// InventairesJournalPage
        /// </summary>
        public static string InventairesJournalPage = "InventairesJournalPage";

        /// <summary>
        /// TransactionsJournalPage
        /// </summary>
        public static string TransactionsJournalPage = "TransactionsJournalPage";

        /// <summary>
        /// AdvSettingsPage
        /// </summary>
        public static string AdvSettingsPage = "AdvSettingsPage";

        /// <summary>
        /// StatistiquesPage
        /// </summary>
        public static string StatistiquesPage = "StatistiquesPage";
        
        /// <summary>
        /// PopQteOptionPage
        /// </summary>
        public static string PopQteOptionPage = "PopQteOptionPage";

        /// <summary>
        /// PopTypeTransactionPage
        /// </summary>
        public static string PopTypeTransactionPage = "PopTypeTransactionPage";

        /// <summary>
        /// PopTaxesPage
        /// </summary>
        public static string PopTaxesPage = "PopTaxesPage";

        /// <summary>
        /// PopPVsPage
        /// </summary>
        public static string PopPVsPage = "PopPVsPage";

        /// <summary>
        /// PopTypePieceOptions
        /// </summary>
        public static string PopTypePieceOptions = "PopTypePieceOptions";

        /// <summary>
        /// PopQtePad
        /// </summary>
        public static string PopQtePad = "PopQtePad";

        /// <summary>
        /// PopTypeTiersOptions
        /// </summary>
        public static string PopTypeTiersOptions = "PopTypeTiersOptions";


        /// <summary>
        /// PopTypeChargement
        /// </summary>
        public static string PopTypeChargement = "PopTypeChargement";
        
        /// <summary>
        /// PopScanPage
        /// </summary>
        public static string PopScanPage = "PopScanPage";

        /// <summary>
        /// PopImageViewerPage
        /// </summary>
        public static string PopImageViewerPage = "PopImageViewerPage";

        /// <summary>
        /// ImageEditorPage
        /// </summary>
        public static string ImageEditorPage = "ImageEditorPage";

        /// <summary>
        /// QuickAddPage
        /// </summary>
        public static string QuickAddPage = "QuickAddPage";

        /// <summary>
        /// VisitesJournalPage
        /// </summary>
        public static string VisitesJournalPage = "VisitesJournalPage";

        /// <summary>
        /// VisiteEditPage
        /// </summary>
        public static string VisiteEditPage = "VisiteEditPage";

        /// <summary>
        /// AdvAdminPage
        /// </summary>
        public static string AdvAdminPage = "AdvAdminPage";

        /// <summary>
        /// AskAdminPwdPage
        /// </summary>
        public static string AskAdminPwdPage = "AskAdminPwdPage";

        /// <summary>
        /// AdvDroitAccesPage
        /// </summary>
        public static string AdvDroitAccesPage = "AdvDroitAccesPage";

        /// <summary>
        /// AdvFtpPage
        /// </summary>
        public static string AdvFtpPage = "AdvFtpPage";

        /// <summary>
        /// AdvIdentificationPage
        /// </summary>
        public static string AdvIdentificationPage = "AdvIdentificationPage";

        /// <summary>
        /// AdvPhotoPage
        /// </summary>
        public static string AdvPhotoPage = "AdvPhotoPage";

        /// <summary>
        /// AdvPreferencesPage
        /// </summary>
        public static string AdvPreferencesPage = "AdvPreferencesPage";

        /// <summary>
        /// AdvPrintingPage
        /// </summary>
        public static string AdvPrintingPage = "AdvPrintingPage";

        /// <summary>
        /// AdvSynchPage
        /// </summary>
        public static string AdvSynchPage = "AdvSynchPage";

        /// <summary>
        /// AdvThemesManagerPage
        /// </summary>
        public static string AdvThemesManagerPage = "AdvThemesManagerPage";

        /// <summary>
        /// AdvDbManagementPage
        /// </summary>
        public static string AdvDbManagementPage = "AdvDbManagementPage";
        
        /// <summary>
        /// PopDispoPage
        /// </summary>
        public static string PopDispoPage = "PopDispoPage";

        /// <summary>
        /// SelectItemPage
        /// </summary>
        public static string SelectItemPage = "SelectItemPage";

        /// <summary>
        /// ConfigsLstPage
        /// </summary>
        public static string ConfigsLstPage = "ConfigsLstPage";

        /// <summary>
        /// VersementPage
        /// </summary>
        public static string VersementPage = "VersementPage";

        /// <summary>
        /// PopPieceExtraInfosPage
        /// </summary>
        public static string PopPieceExtraInfosPage = "PopPieceExtraInfosPage";

        /// <summary>
        /// FiltersPage
        /// </summary>
        public static string FiltersPage = "FiltersPage";

        /// <summary>
        /// PopPrintParamsPage
        /// </summary>
        public static string PopPrintParamsPage = "PopPrintParamsPage";

        /// <summary>
        /// DefaultCreationPage
        /// </summary>
        public static string DefaultCreationPage = "DefaultCreationPage";

        /// <summary>
        /// PopSortPagePage
        /// </summary>
        public static string PopSortPagePage = "PopSortPagePage";

        /// <summary>
        /// ActivationFormPage
        /// </summary>
        public static string ActivationFormPage = "ActivationFormPage";

        /// <summary>
        /// Full navigation path to the dashboard
        /// </summary>
        public static string FullNav = NavigationPage + "/" + DashboardPage + "/";
    }
}
