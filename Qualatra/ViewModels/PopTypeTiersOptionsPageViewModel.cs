/*
 * Offers a fixed choice of two tiers types and returns the selected one to the calling page. The
 * constructor fills TypeTiers once, with Id 1 for the TitleFournisseur row and Id 2 for the
 * TitleClient row. Selecting a row in the view writes SelectedTypeTiers, and its setter calls
 * PickedType at once, so picking an item also closes the popup.
 */
using System;
using System.Collections.ObjectModel;
using System.Net.Http.Headers;
using System.Timers;
using Prism.Commands;
using Prism.Common;
using Prism.Navigation;
using Qualatra.Core.Entities;
using Qualatra.Core.Extensions;
using Qualatra.Core.Helpers;
using Qualatra.Core.Services.Data;
using Qualatra.Infrastructure.Interfaces;
using Qualatra.Infrastructure.Validations;
using Qualatra.Infrastructure.ViewModels;
namespace Qualatra.ViewModels
{
    /// <summary>
    /// Display row for one tiers type: Id is the value sent back to the caller, and the other
    /// properties supply the item's label, icon glyph and icon color.
    /// </summary>
    public class TypeTiersInfos
    {
        public int Id { get; set; }
        public string Label { get; set; }
        public string Icon { get; set; }
        public string IconColor { get; set; }
    }
    public class PopTypeTiersOptionsPageViewModel : NavigationViewModel
    {
        #region Fieds
        #endregion

        #region Properties

        #region Command
        #endregion

        ObservableCollection<TypeTiersInfos> typeTiers;
        TypeTiersInfos selectedTypeTiers;
        #endregion

        #region Constructors
        public PopTypeTiersOptionsPageViewModel(IDependencyAg dependencyAg) :
            base(dependencyAg.NavigationService, dependencyAg.AppSettings)
        {
            Title = Constants.TitleTierstype;
            InitData();
        }
        #endregion

       void InitData()
        {
            
                // Clearing first means a repeated call still leaves exactly two rows.
                TypeTiers.Clear();
                TypeTiers.Add(new TypeTiersInfos()
                {
                    Id = 1,
                    Label = Constants.TitleFournisseur,
                    Icon = MaterialDesignIcons.Launcher.GetIcon(MaterialDesignName.TruckDelivery),
                    IconColor = Constants.FournisseurTextIconColor
                });
                TypeTiers.Add(new TypeTiersInfos()
                {
                    Id = 2,
                    Label = Constants.TitleClient,
                    Icon = MaterialDesignIcons.Launcher.GetIcon(MaterialDesignName.TruckDelivery),
                    IconColor = Constants.ClientTextIconColor
                });
            
        }

        #region Properties
        public ObservableCollection<TypeTiersInfos> TypeTiers
        {
            // Created lazily so that it exists before InitData adds to it from the constructor.
            get { return typeTiers ??= new ObservableCollection<TypeTiersInfos>(); }

        }

        public TypeTiersInfos SelectedTypeTiers
        {
            get { return selectedTypeTiers; }
            set
            {
                SetProperty(ref selectedTypeTiers, value);
                // Runs after every assignment, even when SetProperty finds the value unchanged, so
                // reassigning the same row navigates back again.
                PickedType();
            }
        }
        #endregion

        #region Methods
        async void PickedType()
        {
            // A null selection, such as the view clearing it, causes no navigation.
            if(SelectedTypeTiers != null)
            {
                var param = new NavigationParameters()
                {
                    { Constants.TiersTypeId, SelectedTypeTiers.Id }
                };
                
                await NavigationService.GoBackAsync(param);
            }
        }
        #endregion
    }
}
