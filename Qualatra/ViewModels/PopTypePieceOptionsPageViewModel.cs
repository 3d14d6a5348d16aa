/*
 * Lists the piece types that belong to a tiers and returns the chosen one to the previous page. On
 * arrival, OnNavigatedTo reads an optional tiers id from the navigation parameters, asks the
 * piece-type data service for that tiers' types and refills the bound PieceTypes collection. When
 * the view fires OnPickedTypeCommand with a PieceType, the page navigates back with that type's Id
 * under Constants.PieceTypeId.
 */
using System;
using System.Collections.ObjectModel;
using System.Net.Http.Headers;
using System.Timers;
using System.Windows.Input;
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
    public class PopTypePieceOptionsPageViewModel : NavigationViewModel
    {
        #region Fieds
        readonly IPieceTypeDataService pieceTypeDataService;
        #endregion

        #region Properties

        #region Command
        ICommand onPickedTypeCommand;

        /// <summary>
        /// Created on first access and then cached, so the view always binds to the same command
        /// instance.
        /// </summary>
        public ICommand OnPickedTypeCommand => onPickedTypeCommand ??= new DelegateCommand<object>(OnPickedType);
        #endregion

        ObservableCollection<PieceType> pieceTypes;

        public ObservableCollection<PieceType> PieceTypes
        {
            get {

                return pieceTypes ??= new ObservableCollection<PieceType>();
            }
        }

        #endregion

        #region Constructors
        public PopTypePieceOptionsPageViewModel(IDependencyAg dependencyAg, IPieceTypeDataService pieceDataService):
            base(dependencyAg.NavigationService, dependencyAg.AppSettings)
        {
            this.pieceTypeDataService = pieceDataService;
            Title = Constants.TitlePiecetype;
        }
        #endregion

        #region ICommand

        /// <summary>
        /// Any argument that is not a PieceType, null included, is ignored and no navigation
        /// happens.
        /// </summary>
        void OnPickedType(Object item)
        {

            if (item is PieceType pieceType)
            {
                var param = new NavigationParameters()
                {
                    { Constants.PieceTypeId, pieceType.Id }
                };


                NavigationService.GoBackAsync(param);

            }

        }


        #endregion

        #region Methods
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Stays 0 when the caller passes no tiers id, so the service is then queried with 0.
            int tiersId = 0;
            if (parameters.ContainsKey(Constants.TiersIdParam))
            {
                tiersId = (int)parameters[Constants.TiersIdParam];
            }
            // Cleared first so that arriving again replaces the earlier list instead of appending
            // to it.
            PieceTypes.Clear();
                pieceTypeDataService.GetPieceTypesFromTiers(tiersId).ForEach(AddPieceType);


        }


        void AddPieceType(PieceType pieceType)
        {
            PieceTypes.Add(pieceType);
        }

        #endregion
    }
}
