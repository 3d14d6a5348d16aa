/*
 * Shows partners that have a stored latitude and longitude as coloured pins on a Google map and
 * lets the user act on the pin last tapped. Initialize builds everything only when location
 * permission is granted: it counts positioned partners, fills the map-type list, creates the map,
 * centres it on the device and adds a pin for each partner whose coordinates parse. Tapping a pin
 * loads that partner into TappedTiers, which the call, directions, visit and piece commands read.
 * Piece creation is a round trip: a command records its source in _srcTypeCall and opens a type
 * picker, and CollectData later uses that field to pick the quick-add or edit page. Destroy saves
 * zoom and map type and detaches the pins.
 */
using AutoMapper;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Qualatra.Core.Entities;
using Qualatra.Core.Helpers;
using static Qualatra.Core.Helpers.Constants;
using Qualatra.Core.Services;
using Qualatra.Core.Services.Data;
using Qualatra.Infrastructure.Interfaces;
using Qualatra.Infrastructure.ViewModels;
using Qualatra.Core.Security;
using Xamarin.Forms.GoogleMaps;
using System.Linq;

namespace Qualatra.ViewModels

{
    public partial class TiersMapPageViewModel : NavigationViewModel, IDestructible
    {

        private readonly ILocationService locationService;
        private readonly ITiersDataServiceEx tiersDataService;
        private readonly INotifUserService notifUserService;
        private readonly ICommunicationService communicationService;
        private readonly Qualatra.Infrastructure.Interfaces.IPermissionService permissionService;
        private readonly ILicenseManager licenseManager;
        private readonly IPrefsService prefsService;

        /// <summary>
        /// Remembers which command opened the piece-type picker; CollectData reads it when the
        /// picker returns, so it has to be set before navigating there.
        /// </summary>
        private SrcPieceTypeCall _srcTypeCall;

        /// <summary>
        /// Stays null until InitMap runs, which happens only after location permission is granted;
        /// Destroy checks for null for this reason.
        /// </summary>
        private Xamarin.Forms.GoogleMaps.Map _tiersMap;
        public Xamarin.Forms.GoogleMaps.Map TiersMap { get { return _tiersMap; } set { SetProperty(ref _tiersMap, value); } }

        private Tiers _tappedTiers;
        public Tiers TappedTiers { get { return _tappedTiers; } set { SetProperty(ref _tappedTiers, value); } }

        /// <summary>
        /// Holds the integer value of a MapType member, not a position in MapTypes; -1 means no
        /// selection and is ignored by ChangeMapType.
        /// </summary>
        private int _selectedMapTypeIndex;
        public int SelectedMapTypeIndex { get { return _selectedMapTypeIndex; } set { SetProperty(ref _selectedMapTypeIndex, value); } }

        private ObservableCollection<MapType> _mapTypes;
        /// <summary>
        /// Created on first access so PopulateMapTypeList can add to it before any binding reads
        /// it.
        /// </summary>
        public ObservableCollection<MapType> MapTypes { get { return _mapTypes ?? (_mapTypes = new ObservableCollection<MapType>()); } }

        private void ChangeMapType()
        {
            if (SelectedMapTypeIndex == -1)
            {
                return;
            }

            // Matches on the enum's integer value; if nothing matches, FirstOrDefault returns
            // default(MapType), the value 0.
            var mapType = MapTypes.FirstOrDefault(e => (int)e == SelectedMapTypeIndex);

            // Only reached through OnPropertyChanged, which InitMap subscribes after creating the
            // map, so TiersMap is set here.
            TiersMap.MapType = mapType;
        }


        public TiersMapPageViewModel(
            IDependencyAg dependencyAg,
            ILocationService locationService,
            ITiersDataServiceEx tiersDataService,
            ICommunicationService communicationService) : base(dependencyAg.NavigationService, dependencyAg.AppSettings)
        {
            this.locationService = locationService;
            this.tiersDataService = tiersDataService;
            notifUserService = dependencyAg.NotifUserService;
            this.communicationService = communicationService;
            this.permissionService = dependencyAg.PermissionService;
            this.licenseManager = dependencyAg.LicenseManager;
            this.prefsService = dependencyAg.PrefsService;

            // Starts at -1 so nothing is applied to the map before it exists.
            SelectedMapTypeIndex = -1;
        }

        /// <summary>
        /// Listens to this view model's own PropertyChanged, so a picker binding or InitMap
        /// changing SelectedMapTypeIndex updates the map type.
        /// </summary>
        private void OnPropertyChanged(Object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(SelectedMapTypeIndex))
            {
                ChangeMapType();
            }
        }

        /// <summary>
        /// Without granted permission nothing is built: TiersMap stays null, MapTypes stays empty
        /// and no pins are added.
        /// </summary>
        protected override async void Initialize(INavigationParameters parameters)
        {
            var permissionStatus = await permissionService.CheckStatus(Constants.PermissionEnum.LocationWhenInUse);

            if (permissionStatus == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
            {
                // Uses the same non-empty test as InitTiersOnMap but does not parse, so it can
                // exceed DisplayedTiersCount; a partner with Latitude "abc" is counted here and
                // skipped by AddTiersMarker.
                TiersPositionedCount =
                        tiersDataService.ItemsCount<Tiers>(e =>
                        (e.Latitude != null && e.Latitude != "") &&
                        (e.Longitude != null && e.Longitude != "")
                        );

                // The list is filled before InitMap sets SelectedMapTypeIndex, because that
                // assignment triggers ChangeMapType, which searches MapTypes.
                PopulateMapTypeList();
                InitMap();

                // Runs after InitMap because it writes InitialCameraUpdate on the new TiersMap.
                await EnableMyLocation();

                await InitTiersOnMap();
            }
        }

        private void PopulateMapTypeList()
        {
            foreach (var val in Enum.GetValues(typeof(Xamarin.Forms.GoogleMaps.MapType)))
            {
                MapTypes.Add((Xamarin.Forms.GoogleMaps.MapType)val);
            }
        }


        private void InitMap()
        {

            TiersMap = new Map
            {
                IsIndoorEnabled = true,
                UiSettings = { MyLocationButtonEnabled = true, ZoomControlsEnabled = true },
                MyLocationEnabled = true,
                IsTrafficEnabled = AppSettings.IsTrafficEnabled
            };

            // Subscribed before the next assignment so the stored default type reaches the new
            // map; SetProperty only raises when the value changes, so a stored -1 applies nothing.
            PropertyChanged += OnPropertyChanged;

            // Initialiser le type de la carte
            SelectedMapTypeIndex = AppSettings.DefaultMapType;
        }

        /// <summary>
        /// Centres the map on the device position; without a position the map keeps its default
        /// view.
        /// </summary>
        private async Task EnableMyLocation()
        {
            var position = await locationService.GetCurrentLocation();
            // The pattern match leaves the camera untouched when Data is null or of another type.
            if (position.Data is Plugin.Geolocator.Abstractions.Position location)
                TiersMap.InitialCameraUpdate = CameraUpdateFactory.NewPositionZoom(new Position(location.Latitude, location.Longitude), AppSettings.ZoomLevel);
        }

        /// <summary>
        /// Puts a pin on the map for every partner with a stored position.
        /// </summary>
        private Task InitTiersOnMap()
        {
            // Reset so the count covers only this pass; AddTiersMarker increments it only for pins
            // it actually adds.
            DisplayedTiersCount = 0;
            foreach (var tiers in tiersDataService.Get<Tiers>(e => (e.Latitude != null && e.Latitude != "") && (e.Longitude != null && e.Longitude != "")))
                AddTiersMarker(tiers);
            // The work above is synchronous; the completed task lets Initialize await it.
            return Task.CompletedTask;
        }

        private int _tiersPositionedCount;

        public int TiersPositionedCount { get { return _tiersPositionedCount; } set { SetProperty(ref _tiersPositionedCount, value); } }

        private int _displayedTiersCount;
        public int DisplayedTiersCount { get { return _displayedTiersCount; } set { _displayedTiersCount = value; } }

        private DelegateCommand gotoTierslocationCommand;
        public DelegateCommand GotoTierslocationCommand =>
            gotoTierslocationCommand ?? (gotoTierslocationCommand = new DelegateCommand(ExecuteGotoTierslocationCommand));

        /// <summary>
        /// Does nothing until a pin has been tapped; a failed result is shown in a dialog built
        /// from its messages.
        /// </summary>
        async void ExecuteGotoTierslocationCommand()
        {
            if (TappedTiers != null)
            {
                var result = await MapUtils.GotoTiersLocation(TappedTiers.Latitude, TappedTiers.Longitude, TappedTiers.Nom);

                if (!result.Success)
                {
                    await notifUserService.DisplayDialogAsync(Constants.TitleMap, result.GetAllMessagesFormatted());
                }
            }
        }

        private DelegateCommand showQuickAddPageCommand;
        public DelegateCommand ShowQuickAddPageCommand =>
            showQuickAddPageCommand ?? (showQuickAddPageCommand = new DelegateCommand(() => ShowPieceTypeOptions(SrcPieceTypeCall.QuickAdd)));

        private DelegateCommand makePhoneCallCommand;
        public DelegateCommand MakePhoneCallCommand =>
            makePhoneCallCommand ?? (makePhoneCallCommand = new DelegateCommand(ExecuteMakePhoneCallCommand));

        /// <summary>
        /// A null or empty phone number gives a toast instead of a call attempt; a failed call also
        /// ends in a toast.
        /// </summary>
        void ExecuteMakePhoneCallCommand()
        {
            if (TappedTiers == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(TappedTiers.Tel))
            {
                notifUserService.DisplayToast(Constants.DataTitle, Constants.TelNotDefined);
                return;
            }

            var result = communicationService.MakePhoneCall(TappedTiers.Tel);

            if (!result.Success)
            {
                notifUserService.DisplayToast(Constants.DataTitle, result.GetAllMessagesFormatted());
            }
        }

        private DelegateCommand createPieceCommand;
        public DelegateCommand CreatePieceCommand =>
            createPieceCommand ?? (createPieceCommand = new DelegateCommand(() => ShowPieceTypeOptions(SrcPieceTypeCall.Piece), CanCreatePiece));

        /// <summary>
        /// Always returns true, so the command is always enabled.
        /// </summary>
        public bool CanCreatePiece()
        {
            return true;
        }


        /// <summary>
        /// Reads TappedTiers.Id without a null check, so a pin must have been tapped before either
        /// piece command runs.
        /// </summary>
        private async void ShowPieceTypeOptions(SrcPieceTypeCall srcTypeCall)
        {
            // Stored before navigating because the picker's answer comes back later through
            // CollectData, which needs to know the source.
            _srcTypeCall = srcTypeCall;

            await NavigationService.NavigateAsync(Pages.PopTypePieceOptions, new NavigationParameters { { Constants.TiersIdParam, TappedTiers.Id } }, false, UseAnimation);
        }


        /// <summary>
        /// Partners with an Id of zero or less navigate nowhere.
        /// </summary>
        private async Task SelectedPieceType(int pieceType)
        {
            if (TappedTiers.Id > 0)
            {
                await NavigationService.NavigateAsync(Pages.QuickAddPage, new NavigationParameters
                {
                    { Constants.TypePieceParam, pieceType },
                    { Constants.TiersIdParam, TappedTiers.Id }
                }, false, UseAnimation);
            }
        }

        private async Task SelectedPieceTypeForEdition(int pieceType)
        {
            if (TappedTiers.Id > 0)
            {
                await NavigationService.NavigateAsync(Pages.PieceEditPage, new NavigationParameters
                {
                    { Constants.TypePieceParam, pieceType },
                    { Constants.TiersIdParam, TappedTiers.Id }
                }
                , false, UseAnimation);
            }
        }

        /// <summary>
        /// Handles only a PieceTypeId answer; its value must be a boxed int for the cast to
        /// succeed, and a _srcTypeCall other than QuickAdd or Piece is ignored.
        /// </summary>
        protected override async void CollectData(INavigationParameters parameters)
        {
            if (parameters.Any())
            {
                if (parameters.ContainsKey(Constants.PieceTypeId))
                {
                    int pieceType = (int)parameters[Constants.PieceTypeId];

                    if (_srcTypeCall == SrcPieceTypeCall.QuickAdd)
                    {
                        await SelectedPieceType(pieceType);
                    }
                    else if (_srcTypeCall == SrcPieceTypeCall.Piece)
                    {
                        await SelectedPieceTypeForEdition(pieceType);
                    }
                }
            }
        }

        private DelegateCommand createVisiteCommand;
        public DelegateCommand CreateVisiteCommand =>
            createVisiteCommand ?? (createVisiteCommand = new DelegateCommand(ExecuteCreateVisiteCommand, CanCreateVisite));

        public bool CanCreateVisite()
        {
            return true;
        }

        void ExecuteCreateVisiteCommand()
        {
            ShowVisitesJournal();
        }

        /// <summary>
        /// Always sends an empty action value; the partner id is added only for a tapped partner
        /// with a positive Id, and the page opens without animation.
        /// </summary>
        private async void ShowVisitesJournal()
        {
            var parameters = new NavigationParameters
            {
                { Constants.ActionParam, "" }
            };

            if (TappedTiers != null && TappedTiers.Id > 0)
            {
                parameters.Add(Constants.TiersIdParam, TappedTiers.Id);
            }

            await NavigationService.NavigateAsync(Pages.VisitesJournalPage, parameters, false, false);
        }

        /// <summary>
        /// Stores the current zoom in AppSettings.ZoomLevel, which EnableMyLocation uses for its
        /// camera zoom, and writes the map type as an int to preferences.
        /// </summary>
        public void Destroy()
        {
            if (TiersMap != null)
            {
                AppSettings.ZoomLevel = TiersMap.CameraPosition.Zoom;

                TiersMap.Pins.Clear();

                TiersMap.PinClicked -= MarkerClicked;
                prefsService.SetInt(Constants.PrefsDefaultMapType, (int)TiersMap.MapType);
            }
        }

        void AddTiersMarker(Tiers tiers)
        {
            // Invariant culture makes "48.85" parse on any device locale, while "48,85" fails and
            // the partner gets no pin.
            var isLatValueValid = double.TryParse(tiers.Latitude, NumberStyles.Float, CultureInfo.InvariantCulture, out double lat);
            var isLongValueValid = double.TryParse(tiers.Longitude, NumberStyles.Float, CultureInfo.InvariantCulture, out double lon);

            if (!isLatValueValid || !isLongValueValid)
            {
                return;
            }

            var position = new Position(lat, lon);

            // Tag carries the partner Id, which MarkerClicked casts back to int to reload the
            // partner.
            var pin = new Xamarin.Forms.GoogleMaps.Pin()
            {
                Position = position,
                Icon = GetCustomerMarkerIcon(tiers.Type),
                Label = $"{tiers.Code} : {tiers.Nom}",
                Address = tiers.Adresse,
                Type = Xamarin.Forms.GoogleMaps.PinType.Place,
                Tag = tiers.Id,
            };

            TiersMap.Pins.Add(pin);

            TiersMap.PinClicked += MarkerClicked;

            // Counts only pins whose coordinates parsed.
            DisplayedTiersCount++;
        }

        BitmapDescriptor GetCustomerMarkerIcon(int tiersType)
        {

            // Suppliers are red, customers green and partners of both kinds yellow; any other type
            // falls back to red like suppliers.
            switch (tiersType)
            {
                case (int)Constants.TiersTypeEnum.Frns:
                    return Xamarin.Forms.GoogleMaps.BitmapDescriptorFactory.DefaultMarker(Xamarin.Forms.Color.Red);

                case (int)Constants.TiersTypeEnum.Clis:
                    return Xamarin.Forms.GoogleMaps.BitmapDescriptorFactory.DefaultMarker(Xamarin.Forms.Color.Green);

                case (int)Constants.TiersTypeEnum.ClisFrns:
                    return Xamarin.Forms.GoogleMaps.BitmapDescriptorFactory.DefaultMarker(Xamarin.Forms.Color.Yellow);

                default:
                    return Xamarin.Forms.GoogleMaps.BitmapDescriptorFactory.DefaultMarker(Xamarin.Forms.Color.Red);
            }

        }

        /// <summary>
        /// A pin without a tag or with an Id of zero or less leaves TappedTiers as it was;
        /// otherwise the partner is reloaded from the data service by Id.
        /// </summary>
        void MarkerClicked(object sender, Xamarin.Forms.GoogleMaps.PinClickedEventArgs e)
        {
            var pin = e.Pin;

            if (pin.Tag == null)
            {
                return;
            }

            var tiersId = (int)pin.Tag;

            if (tiersId > 0)
            {
                TappedTiers = tiersDataService.GetById<Qualatra.Core.Entities.Tiers>(tiersId);
            }
        }

    }
}
