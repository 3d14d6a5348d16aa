/*
 * Backs a product information page. It loads a product from typed keywords, a scanned barcode, an
 * item picked on a selection page, or an id passed on first navigation, then fills bindable labels
 * for its location, status, family, sub-family and brand. A search first tries an exact lookup by
 * codes and, if the settings allow, falls back to a keyword search; depending on the result it
 * shows the product, opens a selection or finder page, or shows a toast. Data returned from other
 * pages arrives in CollectData and is routed by parameter name. Printing is a round trip: a print
 * command records printMode and opens a parameters popup, and when that popup's PrintParams come
 * back, CollectData prints in the recorded mode and resets it.
 */
using Prism.Commands;
using Prism.Common;
using Prism.Logging;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Qualatra.Core.Entities;
using Qualatra.Infrastructure.Interfaces;
using Qualatra.Infrastructure.ViewModels;
using Qualatra.Core.Services.Data;
using Qualatra.Core.Services;
using Qualatra.Core.Events;
using System.Threading.Tasks;
using Qualatra.Core.Helpers;
using Plugin.Permissions.Abstractions;
using Qualatra.Core.Entities.Extra;
using Xamarin.Forms;
using Qualatra.Core.Extensions;
using Qualatra.Core.Interfaces;

namespace Qualatra.ViewModels
{
    public class ProduitInfosPageViewModel : NavigationViewModel
    {
        #region Fields

        private readonly IProduitDataServiceEx produitDataService;
        private readonly INotifUserService notifUserService;
        private readonly IPermissionService permissionService;
        private readonly IPrintingService printingService;
        private readonly IUserManagerService userManagerService;
        /// <summary>
        /// Read from AppSettings in the constructor and not read again, so a settings change only
        /// affects view models created afterwards.
        /// </summary>
        private readonly bool dispAdvSearch;
        private readonly bool searchByKw;
        private bool _strictMode;
        private string _keywords;
        private Produit _currentEntity;
        /// <summary>
        /// -1 means no print is pending, 0 means a shelf label and 1 means a barcode. A print
        /// command sets it before opening the popup, and CollectData reads it and resets it to -1.
        /// </summary>
        private int printMode = -1;
        private string currentFamille;
        private string currentSousFamille;
        private string currentMarque;
        private string currentEmpl;
        private string currentStatut;
        private bool isDisplayPmp;
        private DelegateCommand searchProduitCommand;
        private DelegateCommand searchByBarcodeCommand;
        private DelegateCommand printLabelCommand;
        private DelegateCommand printCodeBarreCommand;
        private DelegateCommand viewImageCommand;

        public bool StrictMode { get => _strictMode; set => SetProperty(ref _strictMode, value, nameof(StrictMode)); }
        public string Keywords { get => _keywords; set => SetProperty(ref _keywords, value, nameof(Keywords)); }
        public Produit CurrentEntity { get => _currentEntity; set => SetProperty(ref _currentEntity, value, nameof(CurrentEntity)); }

        #endregion

        #region Constructor

        public ProduitInfosPageViewModel(IDependencyAg dependencyAg, IProduitDataServiceEx produitDataService) : base(dependencyAg.NavigationService, dependencyAg.AppSettings)
        {
            this.produitDataService = produitDataService;
            this.notifUserService = dependencyAg.NotifUserService;
            this.permissionService = dependencyAg.PermissionService;
            this.printingService = dependencyAg.PrintingService;
            this.userManagerService = dependencyAg.UserManager;
            Title = Constants.TitleInfosProduit;
            dispAdvSearch = AppSettings.DispAdvSrch;
            searchByKw = AppSettings.SearckByKw;
        }

        #endregion

        #region Search

        /// <summary>
        /// Created on first access and then reused, so the view and this class share a single
        /// command instance.
        /// </summary>
        public DelegateCommand SearchProduitCommand => searchProduitCommand ?? (searchProduitCommand = new DelegateCommand(ExecuteSearchProduitCommand));

        void ExecuteSearchProduitCommand() => DoSearch();

        /// <summary>
        /// Runs from the search command and from CollectData after a scan. As an async void method,
        /// callers don't wait for the navigation it may start.
        /// </summary>
        public async void DoSearch()
        {
            // The display is cleared before the empty-keyword check. A blank search or a first
            // activation therefore still clears any previously shown product.
            ClearVMProp();

            //Recherche vide / démarrage activité
            if (!Keywords.HasValue())
                return;

            //Recherche exacte (mode strict, code, référence, ...)
            var result = produitDataService.FindOneByCodes(Keywords, out Produit produit, out IList<Produit> produits);
            // FindOneByCodes reports success only with a single match. A failure carries message
            // ids that tell "several found" from "none found". Any other failure shows all of its
            // messages in a toast.
            if (result.Success)
            {
                // A success without a product is raised as an exception instead of leaving the
                // page blank.
                if (produit is null)
                    throw new ArgumentNullException();

                //Affiche un produit unique
                ShowInfos(produit);
            }
            //Plusieurs articles correspondent aux mot clés
            else if (result.MessagesContains(Constants.IdSearchMultipleItemsFound))
            {
                // Each candidate becomes a selection row. For example, Code "P01", Reference "R9"
                // and CodeBarre "123" give the sub-label "P01 - R9 - 123". CollectData loads the
                // product when a page returns SelectedEntityIdParam.
                List<LookupItem> items = produits.Select(a =>
                {
                    LookupItem item = new LookupItem();
                    item.Id = a.Id;
                    item.Label = a.Designation;
                    item.SubLabel = $"{a.Code} - {a.Reference} - {a.CodeBarre}";
                    return item;
                }).ToList();

                NavigationParameters parameters = new NavigationParameters { { Constants.ItemsParam, items } };
                await this.NavigationService.NavigateAsync(Pages.SelectItemPage, parameters, useModalNavigation: false, false);
            }
            //Aucun article ne correspond aux mots clés
            else if (result.MessagesContains(Constants.IdSearchNoItemFound))
            {
                //Recherche approximative (insensible à la casse et aux accents, contient les mots-clés...)
                if (searchByKw)
                {
                    // The approximate search runs only after the exact lookup found nothing and
                    // the SearckByKw setting is on.
                    result = produitDataService.FindOneByKeyword(Keywords, out Produit produitSrch, out IList<Produit> produitsSrch);
                    if (result.Success)
                    {
                        if (produitSrch is null)
                            throw new ArgumentNullException();

                        ShowInfos(produitSrch);
                    }
                    else if (result.MessagesContains(Constants.IdSearchMultipleItemsFound))
                    {
                        // When several products match the keywords, the finder page opens if
                        // DispAdvSrch is set; otherwise only a toast is shown.
                        if (dispAdvSearch)
                            ExecuteSearchAvancee();
                        else
                            notifUserService.DisplayToast(Constants.TitleSearchNoun, Constants.MultipleProduitsFound);
                    }
                    else
                        notifUserService.DisplayToast(Constants.TitleSearchNoun, Constants.ProduitNotFound);
                }
                else
                    notifUserService.DisplayToast(Constants.TitleSearchNoun, Constants.ProduitNotFound);
            }
            else
                notifUserService.DisplayToast(Constants.TitleSearchNoun, result.GetAllMessagesFormatted());
        }

        #endregion

        #region SearchByBarcode

        public DelegateCommand SearchByBarcodeCommand => searchByBarcodeCommand ?? (searchByBarcodeCommand = new DelegateCommand(async () => await ExecuteSearchByBarcodeCommand()));

        async Task ExecuteSearchByBarcodeCommand()
        {
            // This only checks the current permission status. If the status is anything but
            // Granted, the command does nothing and shows no message.
            PermissionStatus camStatus = await permissionService.CheckStatus(Constants.PermissionEnum.Camera);

            if (camStatus == PermissionStatus.Granted)
                await NavigationService.NavigateAsync(Pages.PopScanPage, null, useModalNavigation: true, UseAnimation);
        }

        #endregion

        #region AdvancedSearch

        /// <summary>
        /// Keywords is the only parameter, so the finder opens only when keywords are present. When
        /// called from DoSearch they always are, because empty keywords return earlier.
        /// </summary>
        private async void ExecuteSearchAvancee()
        {
            NavigationParameters parameters = new NavigationParameters();

            if (this.Keywords.HasValue())
                parameters.Add(Constants.FinderKeywordParam, this.Keywords);

            if (parameters.Any())
                await NavigationService.NavigateAsync(Pages.ProduitFinderPage, parameters, useModalNavigation: false, UseAnimation);
        }

        #endregion

        #region Lifecycle

        /// <summary>
        /// The branches are exclusive and checked in order: barcode, then print parameters, then
        /// selected id. A result holding several of these keys is handled only by the first one
        /// that matches.
        /// </summary>
        protected override void CollectData(INavigationParameters parameters)
        {
            if (!parameters.Any())
                return;

            if (parameters.ContainsKey(Constants.BarcodeParam))
            {
                // A value that isn't a string becomes null. DoSearch then clears the display and
                // returns without searching.
                string barcode = parameters[Constants.BarcodeParam] as string;
                this.Keywords = barcode;
                DoSearch();
            }
            else if (parameters.ContainsKey(Constants.PrintParams))
            {
                if (parameters[Constants.PrintParams] is PrintParams printParams)
                {
                    // Any mode other than 0 or 1 prints nothing, for example -1 when no print
                    // command opened the popup. printMode is reset either way, so a second return
                    // cannot print again.
                    switch (printMode)
                    {
                        case 0:
                            PrintLabel(printParams.EntityId, printParams);
                            break;
                        case 1:
                            PrintCodeBarre(printParams.EntityId, printParams);
                            break;
                    }

                    printMode = -1;
                }
            }
            else if (parameters.ContainsKey(Constants.SelectedEntityIdParam))
            {
                // The returned value must be a boxed int, or the cast throws. If no product has
                // that id, ShowInfos ignores the null.
                var entity = produitDataService.GetById<Produit>((int)parameters[Constants.SelectedEntityIdParam]);
                ShowInfos(entity);
            }
        }

        /// <summary>
        /// An IdParam opens the page already showing that product. The PMP permission is evaluated
        /// on every initialization, with or without an id.
        /// </summary>
        protected override void Initialize(INavigationParameters parameters)
        {
            if (parameters.ContainsKey(Constants.IdParam))
            {
                var id = (int)parameters[Constants.IdParam];
                var entity = produitDataService.GetById<Produit>(id);

                ShowInfos(entity);
            }

            IsDisplayPmp = userManagerService.CanAccess(Constants.PermShowPmp, false);
        }

        #endregion

        #region MiscMethods

        /// <summary>
        /// Only the entity and the family, sub-family and brand labels are reset here. CurrentEmpl
        /// and CurrentStatut keep their text until SetLibData assigns new values.
        /// </summary>
        private void ClearVMProp()
        {
            //raz liste familles, marques, ...
            CurrentEntity = null;

            CurrentFamille = string.Empty;
            CurrentSousFamille = string.Empty;
            CurrentMarque = string.Empty;

            // With CurrentEntity now null, both print commands report that they cannot execute.
            RaisePrintCommandsCanExecuteChanged();
        }

        /// <summary>
        /// A null product leaves the cleared display as it is.
        /// </summary>
        void ShowInfos(Produit item)
        {
            if (item is null)
                return;

            CurrentEntity = item;
            SetLibData();
        }

        /// <summary>
        /// Each label is looked up by its key on CurrentEntity and is assigned only when the record
        /// exists. A missing record leaves the label at its previous value.
        /// </summary>
        void SetLibData()
        {
            Emplacement emplEntity = produitDataService.GetById<Emplacement>(CurrentEntity.EmplKey);
            if (emplEntity != null)
                CurrentEmpl = emplEntity.Label;

            Statut statut = produitDataService.GetById<Statut>(CurrentEntity.StatutKey);
            if (statut != null)
                CurrentStatut = statut.Label;

            Famille famille = produitDataService.GetById<Famille>(CurrentEntity.FamKey);
            if (famille != null)
                CurrentFamille = famille.Label;
            // SousFamKey is nullable. With no key, the label stays as ClearVMProp left it. With a
            // key whose record is missing, it shows NaTitle instead.
            if (CurrentEntity.SousFamKey != null)
            {
                SousFamille sousFamille = produitDataService.GetById<SousFamille>((int)CurrentEntity.SousFamKey);
                CurrentSousFamille = sousFamille != null ? sousFamille.Label : Constants.NaTitle;
            }

            Marque marque = produitDataService.GetById<Marque>(CurrentEntity.MarqueKey);
            if (marque != null)
                CurrentMarque = marque.Label;

            // Re-evaluates the print commands now that a product is loaded, so their buttons can
            // become active.
            RaisePrintCommandsCanExecuteChanged();
        }

        /// <summary>
        /// Reading these properties creates the commands if they don't exist yet, so this is safe
        /// to call before the view binds them.
        /// </summary>
        void RaisePrintCommandsCanExecuteChanged()
        {
            PrintLabelCommand.RaiseCanExecuteChanged();
            PrintCodeBarreCommand.RaiseCanExecuteChanged();
        }

        #endregion

        #region Print

        /// <summary>
        /// Enabled through CanPrintLabel, which is re-evaluated whenever the entity is cleared or
        /// loaded.
        /// </summary>
        public DelegateCommand PrintLabelCommand => printLabelCommand ?? (printLabelCommand = new DelegateCommand(async () => await ExecutePrintLabelCommand(), CanPrintLabel));

        async Task ExecutePrintLabelCommand()
        {
            // printMode is set before navigating, because CollectData uses it to decide which
            // print to run when the popup returns.
            printMode = 0;
            NavigationParameters parameters = new NavigationParameters { { Constants.PrintContextParam, Constants.EnumPrintContext.Etalage }, { Constants.IdParam, CurrentEntity.Id } };
            await NavigationService.NavigateAsync(Pages.PopPrintParamsPage, parameters, useModalNavigation: true, UseAnimation);
        }

        public DelegateCommand PrintCodeBarreCommand => printCodeBarreCommand ?? (printCodeBarreCommand = new DelegateCommand(async () => await ExecutePrintCodeBarreCommand(), CanPrintCodeBarre));

        async Task ExecutePrintCodeBarreCommand()
        {
            // Same round trip as the label print, but with the BarCode context and mode 1.
            printMode = 1;
            NavigationParameters parameters = new NavigationParameters { { Constants.PrintContextParam, Constants.EnumPrintContext.BarCode }, { Constants.IdParam, CurrentEntity.Id } };
            await NavigationService.NavigateAsync(Pages.PopPrintParamsPage, parameters, useModalNavigation: true, UseAnimation);
        }

        /// <summary>
        /// Printing needs a loaded product, because its id is passed to the printing popup.
        /// </summary>
        bool CanPrintLabel() => CurrentEntity is not null;
        bool CanPrintCodeBarre() => CurrentEntity is not null;

        /// <summary>
        /// Only a failed print reaches the user, as a toast listing all the result's messages; a
        /// success stays silent.
        /// </summary>
        void PrintLabel(int key, PrintParams printParams)
        {
            OperationResults result = printingService.PrintLabel(key, printParams);

            if (!result.Success)
                notifUserService.DisplayToast(Constants.TitlePrint, result.GetAllMessagesFormatted());
        }

        /// <summary>
        /// Reports failure the same way as PrintLabel, but calls the barcode printing method of the
        /// service.
        /// </summary>
        void PrintCodeBarre(int key, PrintParams printParams)
        {
            OperationResults result = printingService.PrintCodeBarre(key, printParams);

            if (!result.Success)
                notifUserService.DisplayToast(Constants.TitlePrint, result.GetAllMessagesFormatted());
        }

        #endregion

        #region Divers

        /// <summary>
        /// Display labels bound by the view. They are written by ClearVMProp and SetLibData.
        /// </summary>
        public string CurrentFamille { get => currentFamille; set => SetProperty(ref currentFamille, value, nameof(CurrentFamille)); }
        public string CurrentSousFamille { get => currentSousFamille; set => SetProperty(ref currentSousFamille, value, nameof(CurrentSousFamille)); }
        public string CurrentMarque { get => currentMarque; set => SetProperty(ref currentMarque, value, nameof(CurrentMarque)); }
        public string CurrentEmpl { get => currentEmpl; set => SetProperty(ref currentEmpl, value, nameof(CurrentEmpl)); }
        public string CurrentStatut { get => currentStatut; set => SetProperty(ref currentStatut, value, nameof(CurrentStatut)); }

        #endregion

        #region Photo

        public DelegateCommand ViewImageCommand => viewImageCommand ?? (viewImageCommand = new DelegateCommand(async () => await ExecuteViewImageCommand()));

        async Task ExecuteViewImageCommand()
        {
            // The whole Produit object is passed to the image viewer, not just its id.
            NavigationParameters parameters = new NavigationParameters { { Constants.DataParam, CurrentEntity } };
            await NavigationService.NavigateAsync(Pages.PopImageViewerPage, parameters, useModalNavigation: false, UseAnimation);
        }

        #endregion

        #region Divers

        /// <summary>
        /// Set in Initialize from the user's PmpShow permission, which controls whether the view
        /// shows the PMP value.
        /// </summary>
        public bool IsDisplayPmp
        {
            get => isDisplayPmp;
            set => SetProperty(ref isDisplayPmp, value, nameof(IsDisplayPmp));
        }

        #endregion
    }
}
