using Prism.Commands;
using Prism.Navigation;

using System;
using System.Collections.ObjectModel;

using Qualatra.Core.Helpers;
using Qualatra.Infrastructure.Interfaces;
using Qualatra.Infrastructure.ViewModels;

namespace Qualatra.ViewModels
{
    /// <summary>
    /// The type chargement infos
    /// </summary>
    public class TypeChargementInfos
    {
        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets the label.
        /// </summary>
        /// <value>
        /// The label.
        /// </value>
        public string Label { get; set; }

        /// <summary>
        /// Gets or sets the icon.
        /// </summary>
        /// <value>
        /// The icon.
        /// </value>
        public string Icon { get; set; }

        /// <summary>
        /// Gets or sets the color of the icon.
        /// </summary>
        /// <value>
        /// The color of the icon.
        /// </value>
        public string IconColor { get; set; }
    }

    /// <summary>
    /// The choose types chargement page view model.
    /// </summary>
    /// <seealso cref="Qualatra.Infrastructure.ViewModels.NavigationViewModel" />
    public class PopTypeChargementPageViewModel : NavigationViewModel
    {
        #region Fields

        private ObservableCollection<TypeChargementInfos> chargementTypes;
        private TypeChargementInfos selectedTypeChargement;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PopTypeChargementPageViewModel"/> class.
        /// </summary>
        /// <param name="dependencyAg">The dependency ag.</param>
        public PopTypeChargementPageViewModel(IDependencyAg dependencyAg) : base(dependencyAg.NavigationService, dependencyAg.AppSettings)
        {
            Title = Constants.TitleChargementType;

            // The list is fixed, so it is built once in the constructor rather than on each load.
            BuildTypeChargementsList();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets or sets the types chargement.
        /// </summary>
        /// <value>
        /// The types chargement.
        /// </value>
        public ObservableCollection<TypeChargementInfos> ChargementTypes { get => chargementTypes ?? (chargementTypes = new ObservableCollection<TypeChargementInfos>()); }

        /// <summary>
        /// Gets or sets the type of the selected chargement.
        /// </summary>
        /// <value>
        /// The type of the selected chargement.
        /// </value>
        public TypeChargementInfos SelectedTypeChargement { get => selectedTypeChargement; set { SetProperty(ref selectedTypeChargement, value, string.Empty.GetType().Name); OnSelectionChangedAsync(); } }

        /// <summary>
        /// Builds the type chargements list.
        /// </summary>
        private void BuildTypeChargementsList()
        {
            ChargementTypes.Clear();
            // Id 13 is what the calling page receives for "Chargement", so it must stay in step
            // with whatever reads TypeChargement there.
            ChargementTypes.Add(new TypeChargementInfos { Id = (int)Constants.EnumPieceType.BonEntree, Label = "Chargement", Icon = "truck", IconColor = Constants.ChargementIconColor });
            // Id 14 is what the calling page receives for "Déchargement".
            ChargementTypes.Add(new TypeChargementInfos { Id = (int)Constants.EnumPieceType.BonSortie, Label = "Déchargement", Icon = "truck-loading", IconColor = Constants.DechargementIconColor });
        }

        /// <summary>
        /// Returns the selected chargement type to the previous page.
        /// </summary>
        private async void OnSelectionChangedAsync()
        {
            // Clearing the selection, which sets it to null, must not navigate back.
            if (SelectedTypeChargement is null)
            {
                return;
            }

            // Choosing an item closes the popup straight away without a confirm step; only the Id
            // is returned.
            NavigationParameters navigationParameters = new NavigationParameters
            {
                { Constants.TypeChargement, SelectedTypeChargement.Id }
            };

            // The async void call from the property setter means the setter returns before
            // navigation finishes, and errors here are not seen by the caller.
            await NavigationService.GoBackAsync(navigationParameters);
        }
        #endregion
    }
}
