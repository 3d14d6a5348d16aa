/*
 * Drives the product edit page: it loads the product's tax, family, sub-family, location, brand
 * and status choices into bindable lists, and writes each selection back as an Id key on
 * CurrentEntity. Initialize runs in a fixed order: tax lookup, title, access rights, lookup lists,
 * then matching selections, because the selections search the lists that InitValues fills. Each
 * selection setter ignores null and calls a helper that copies the chosen Id to the entity, and
 * choosing a family reloads the sub-family list. Navigation parameters reaching CollectData carry
 * a tax id, a barcode or an image path, and a new photo is checked by MD5 to flag the product as
 * changed.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Qualatra.Core.Entities;
using Qualatra.Infrastructure.ViewModels;
using Qualatra.Infrastructure.Interfaces;
using Qualatra.Infrastructure.Validations;
using Prism.Navigation;
using Qualatra.Core.Services;
using Prism.Commands;
using Qualatra.Core.Services.Data;
using Qualatra.Core.Helpers;
using Qualatra.Infrastructure.Helpers;
using Plugin.Messaging;
using Qualatra.Core.Extensions;
using ChangeTracking;
using Xamarin.Essentials;
using System.Linq.Expressions;

namespace Qualatra.ViewModels
{
    /// <summary>
    /// Edits a Produit through the base entity edit view model, with ProduitValidator handed to the
    /// base.
    /// </summary>
    public class ProduitEditPageViewModel : BasicEntityEditPageViewModel<Produit>
    {
        /// <summary>
        /// Set from the modify-price right in Initialize and read first by CanChangePrice.
        /// </summary>
        private bool _canChangePrice;
        private readonly IPermissionService _permissionService;
        private readonly IFileHelper _fileHelper;
        private readonly IUserManagerService _userManagerService;
        #region TVA ==================== =======================================
        private Taxe _selectedTaxe;
        public Taxe SelectedTaxe
        {
            get { return _selectedTaxe; }
            set
            {
                SetProperty(ref _selectedTaxe, value);
                // Re-evaluates command availability after every tax change, including the
                // assignment made in Initialize.
                InvalidateCanExecuteCommands();
            }
        }

        private DelegateCommand _getTaxeCommand;
        public DelegateCommand SelectTaxeCommand =>
            _getTaxeCommand ?? (_getTaxeCommand = new DelegateCommand(async () =>
            {
                await NavigationService.NavigateAsync(Pages.PopTaxesPage, null, useModalNavigation: false, animated: UseAnimation);
            }));

        #endregion ==================== =======================================

        /// <summary>
        /// Reference checksum that GetImagePathParameter compares with the new photo's MD5; it
        /// starts empty.
        /// </summary>
        string _tempImagePath = string.Empty;
        /// <summary>
        /// The right wins; otherwise only a product with OriginId 0 stays editable. For example,
        /// OriginId 12 without the right gives false, and no loaded entity also gives false.
        /// </summary>
        public bool CanChangePrice
        {
            get
            {
                if (_canChangePrice)
                {
                    return true;
                }

                if (CurrentEntity != null)
                {
                    return CurrentEntity.OriginId == 0;//pour permettre la modication de prix aux articles non serveur
                }
                return false;
            }
        }

        public ProduitEditPageViewModel(IDependencyAg dependencyAg, ProduitValidator validator) : base(dependencyAg, validator)
        {
            _permissionService = dependencyAg.PermissionService;
            _fileHelper = dependencyAg.FileHelper;
            _userManagerService = dependencyAg.UserManager;
        }

        protected override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            // A TaxeId of 0 or less means no tax, so SelectedTaxe keeps its current value.
            if (CurrentEntity.TaxeId > 0)
            {
                var taxe = DataService.GetById<Taxe>(CurrentEntity.TaxeId);
                SelectedTaxe = taxe;
            }

            SetTitle();

            // Both rights are read again on every initialization; CanChangePrice is computed on
            // read, so it needs the explicit notification below.
            _canChangePrice = _userManagerService.CanAccess(Constants.PermAllowModifyPrice);
            IsDisplayPmp = _userManagerService.CanAccess(Constants.PermShowPmp);
            RaisePropertyChanged(nameof(IsDisplayPmp));//Raise property to bind the field 
            // CanChangePrice is computed from the right and the loaded entity: raised so the tax
            // button and the price entries follow it.
            RaisePropertyChanged(nameof(CanChangePrice));

            InvalidateCanExecuteCommands();

            // The lists must be filled before SelectAssociation, which looks up each key in them;
            // a lookup in an empty list yields null, which the setters ignore.
            InitValues();

            //select association
            SelectAssociation();
        }

        //SELECT

        void SelectAssociation()
        {
            // Only keys above 0 set a selection. Setting SelectedFamille reloads SousFamilles
            // through its helper, so the sub-family is looked up in that new list, and
            // InitSousFamilles then runs again to pick it by key.
            if (CurrentEntity.FamKey > 0)
            {
                var famille = Familles.FirstOrDefault(a => a.Id == CurrentEntity.FamKey);
                SelectedFamille = famille;
            }

            if (CurrentEntity.SousFamKey > 0)
            {
                SelectedSousFamille = SousFamilles.FirstOrDefault(a => a.Id == CurrentEntity.SousFamKey);
                InitSousFamilles();
            }

            if (CurrentEntity.EmplKey > 0)
            {
                SelectedEmplacement = Empls.FirstOrDefault(a => a.Id == CurrentEntity.EmplKey);
            }

            if (CurrentEntity.MarqueKey > 0)
            {
                SelectedMarque = Marques.FirstOrDefault(a => a.Id == CurrentEntity.MarqueKey);
            }

            if (CurrentEntity.StatutKey > 0)
            {
                SelectedStatut = Statuts.FirstOrDefault(a => a.Id == CurrentEntity.StatutKey);
            }

        }

        void InitSousFamilles()
        {
            // No family, or the family with Id 0, leaves the sub-family list untouched.
            if (SelectedFamille == null)
                return;

            if (SelectedFamille.Id == 0)
            {
                return;
            }

            // Refilled in place, so the bound collection object stays the same.
            SousFamilles.Clear();

            //Sous famillies of current selected familly
            DataService.Get<SousFamille>(x => x.ParentId == SelectedFamille.Id).OrderBy(a => a.Label).ForEach(SousFamilles.Add);
            //default value
            SousFamilles.Insert(0, new SousFamille { Id = 0, Code = string.Empty, Label = "Choisir sous-famille" });
            //we have to select it again 
            SelectedSousFamille = CurrentEntity.SousFamKey > 0 ? SousFamilles.SingleOrDefault(a => a.Id == CurrentEntity.SousFamKey) : SousFamilles.SingleOrDefault(a => a.Id == 0);

        }

        //INIT

        void InitValues()
        {
            // Cleared and refilled from AuxHelpers on each Initialize, so the same bound instances
            // stay in place.
            Familles.Clear();
            Marques.Clear();
            Empls.Clear();
            Statuts.Clear();

            Familles.AddAll(AuxHelpers.Familles);

            Marques.AddAll(AuxHelpers.Marques);

            Empls.AddAll(AuxHelpers.Emplacements);

            Statuts.AddAll(AuxHelpers.Statuts);
        }

        //COLLECTIONS

        ObservableCollection<Famille> _famillesCollection;
        /// <summary>
        /// Created on first read and never replaced, so views bind to a single instance per list.
        /// </summary>
        public ObservableCollection<Famille> Familles => _famillesCollection ?? (_famillesCollection = new ObservableCollection<Famille>());

        ObservableCollection<SousFamille> _sousFamillesCollection;
        public ObservableCollection<SousFamille> SousFamilles => _sousFamillesCollection ?? (_sousFamillesCollection = new ObservableCollection<SousFamille>());

        ObservableCollection<Emplacement> _emplsCollection;
        public ObservableCollection<Emplacement> Empls => _emplsCollection ?? (_emplsCollection = new ObservableCollection<Emplacement>());

        ObservableCollection<Statut> _statutsCollection;
        public ObservableCollection<Statut> Statuts => _statutsCollection ?? (_statutsCollection = new ObservableCollection<Statut>());

        ObservableCollection<Marque> _marquesCollection;
        public ObservableCollection<Marque> Marques => _marquesCollection ?? (_marquesCollection = new ObservableCollection<Marque>());

        //TITLE

        void SetTitle()
        {
            // An Id above 0 marks a stored product and picks the modify title; 0 or less picks the
            // add title.
            Title = CurrentEntity.Id > 0 ? Constants.TitleModify : Constants.TitleAdd;
        }

        //SELECTED ITEMS

        Famille _selectedFamille;
        public Famille SelectedFamille
        {
            get { return _selectedFamille; }
            set
            {
                // Null is dropped before SetProperty, so a null value never erases the selection
                // or the entity key.
                if (value == null)
                    return;

                SetProperty(ref _selectedFamille, value);

                FamilleSelectionne();
            }
        }

        SousFamille _selectedSousFamille;
        public SousFamille SelectedSousFamille
        {
            get { return _selectedSousFamille; }
            set
            {
                if (value == null)
                    return;

                SetProperty(ref _selectedSousFamille, value);

                SousFamilleSelectionne();
            }
        }

        Emplacement _selectedEmplacement;
        public Emplacement SelectedEmplacement
        {
            get { return _selectedEmplacement; }
            set
            {
                if (value == null)
                    return;

                SetProperty(ref _selectedEmplacement, value);

                EmplacementSelectionne();
            }
        }

        Marque _selectedMarque;
        public Marque SelectedMarque
        {
            get { return _selectedMarque; }
            set
            {
                if (value == null)
                    return;

                SetProperty(ref _selectedMarque, value);

                MarqueSelectionne();
            }
        }

        Statut _selectedStatut;
        public Statut SelectedStatut
        {
            get { return _selectedStatut; }
            set
            {
                if (value == null)
                    return;

                SetProperty(ref _selectedStatut, value);

                StatutSelectionne();
            }
        }

        //HELPERS

        void FamilleSelectionne()
        {
            if (SelectedFamille == null)
                return;

            // Sub-families are reloaded before the key is written, so InitSousFamilles reselects
            // using the entity's previous SousFamKey.
            InitSousFamilles();

            // The key is left alone only when it is 0 or less and equals the selected Id, as with
            // key 0 and placeholder Id 0. Key 5 with a choice of Id 0 writes 0, and key 0 with a
            // choice of Id 3 writes 3.
            if (CurrentEntity.FamKey <= 0 && SelectedFamille.Id == CurrentEntity.FamKey)
            {
                return;
            }

            CurrentEntity.FamKey = SelectedFamille.Id;
        }

        void SousFamilleSelectionne()
        {
            if (SelectedSousFamille == null)
                return;

            // A missing sub-family key counts as 0; the selection is skipped only when that key and
            // the selected Id are the same value of 0 or less.
            if ((CurrentEntity.SousFamKey ?? 0) <= 0 && SelectedSousFamille.Id == (CurrentEntity.SousFamKey ?? 0))
            {
                return;
            }
            CurrentEntity.SousFamKey = SelectedSousFamille.Id;
        }

        void EmplacementSelectionne()
        {
            if (SelectedEmplacement == null)
                return;

            // Same rule as for the family key.
            if (CurrentEntity.EmplKey <= 0 && SelectedEmplacement.Id == CurrentEntity.EmplKey)
            {
                return;
            }

            CurrentEntity.EmplKey = SelectedEmplacement.Id;
        }

        void MarqueSelectionne()
        {
            if (SelectedMarque == null)
                return;

            // Same rule as for the family key.
            if (CurrentEntity.MarqueKey <= 0 && SelectedMarque.Id == CurrentEntity.MarqueKey)
            {
                return;
            }

            CurrentEntity.MarqueKey = SelectedMarque.Id;
        }

        void StatutSelectionne()
        {
            if (SelectedStatut == null)
                return;

            // Same rule as for the family key.
            if (CurrentEntity.StatutKey <= 0 && SelectedStatut.Id == CurrentEntity.StatutKey)
            {
                return;
            }

            CurrentEntity.StatutKey = SelectedStatut.Id;
        }

        //PARAMETERS

        protected override void CollectData(INavigationParameters parameters)
        {
            // One parameter is handled per call, in priority order: tax id, then barcode, then
            // image path. A call carrying several only uses the first one present.
            if (!parameters.Any())
                return;
            if (!parameters.ContainsKey(Constants.TaxeIdParam))
            {
                if (!parameters.ContainsKey(Constants.BarcodeParam))
                {
                    if (!parameters.ContainsKey(Constants.ImagePathParam))
                    {
                        return;
                    }

                    GetImagePathParameter(parameters[Constants.ImagePathParam] as string);

                    return;
                }

                GetBarCodeParameter(parameters[Constants.BarcodeParam] as string);

                return;
            }

            // The unboxing cast needs the value stored as an int; ids of 0 or less are ignored.
            var taxeId = (int)parameters[Constants.TaxeIdParam];
            if (taxeId > 0)
            {
                GetTaxeIdParameter(taxeId);
            }
        }

        //PHOTOS

        bool _isDisplayPmp;
        /// <summary>
        /// Set from the show-PMP right in Initialize.
        /// </summary>
        public bool IsDisplayPmp
        {
            get => _isDisplayPmp;
            set => SetProperty(ref _isDisplayPmp, value);
        }

        void GetBarCodeParameter(string barcode)
        {
            // Only a value passing HasValue replaces the product code, trimmed of surrounding
            // whitespace.
            if (barcode.HasValue())
            {
                CurrentEntity.Code = barcode.Trim();
            }
        }

        void GetImagePathParameter(string imagePath)
        {
            //GET FILE NAME
            var photoName = System.IO.Path.GetFileName(imagePath);

            if (string.IsNullOrEmpty(photoName))
                return;

            // Clearing FullPathPhoto and raising Photo before the new values notifies bindings
            // even when the same file name comes back.
            CurrentEntity.FullPathPhoto = null;
            RaisePropertyChanged(nameof(Produit.Photo));

            CurrentEntity.Photo = photoName;

            CurrentEntity.FullPathPhoto = System.IO.Path.Combine(_fileHelper.GetPhotoDir(), photoName);

            RaisePropertyChanged(nameof(Produit.Photo));

            //CheckSum
            if (CurrentEntity.Photo != photoName || CalculateMD5(CurrentEntity.FullPathPhoto) != _tempImagePath)
            {
                CurrentEntity.IsDirty = true;
                CurrentEntity.IsSent = false;
                RaisePropertyChanged(nameof(Produit.Photo));
            }
        }

        string CalculateMD5(string filename)
        {
            try
            {
                // Returns a 32-character uppercase hex MD5 with BitConverter's dashes removed. It
                // returns empty for an empty name or on any exception, such as a missing file.
                if (string.IsNullOrEmpty(filename))
                    return string.Empty;

                using var md5 = System.Security.Cryptography.MD5.Create();
                using var stream = System.IO.File.OpenRead(filename);
                var hash = md5.ComputeHash(stream);
                return BitConverter.ToString(hash).Replace("-", string.Empty);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        void GetTaxeIdParameter(int taxeId)
        {
            // The tax must exist, since its Id is copied to the entity straight after the lookup.
            SelectedTaxe = DataService.GetById<Taxe>(taxeId);
            CurrentEntity.TaxeId = SelectedTaxe.Id;
        }

        async void ScanButtonClicked()
        {
            // Without a granted camera permission, nothing happens and no navigation occurs.
            var status = await _permissionService.CheckStatus(Constants.PermissionEnum.Camera);
            if (status == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
            {
                await NavigationService.NavigateAsync(Pages.PopScanPage, null, useModalNavigation: false, animated: UseAnimation);
            }
        }

        #region Commands ====================================================

        private DelegateCommand _getBarcodeCommand;
        public DelegateCommand GetBarcodeCommand =>
            _getBarcodeCommand ?? (_getBarcodeCommand = new DelegateCommand(() =>
            {
                // The command returns before the permission check and the navigation finish.
                ScanButtonClicked();
            }));

        private DelegateCommand _editPhotoCommand;
        public DelegateCommand EditPhotoCommand =>
            _editPhotoCommand ?? (_editPhotoCommand = new DelegateCommand(() =>
            {
            }));
        #endregion ==============
    }
}
