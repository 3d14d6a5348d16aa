/*
 * Backs the edit page for a partner record (a Tiers entity). Initialize fixes the type of a new
 * record from the navigation parameters, restores its price index and builds a map only if
 * location permission is granted. The map centres on the stored coordinates or on the device
 * position. Long-clicks and pin drags write invariant-culture coordinate strings back to the
 * entity, but only when CanEdit allows it. A scanned barcode comes back through CollectData and
 * fills Code, and Destroy stores the zoom and map type in preferences.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using ChangeTracking;
using Plugin.Permissions.Abstractions;
using Prism.Commands;
using Prism.Navigation;
using Qualatra.Core.Entities;
using Qualatra.Core.Extensions;
using Qualatra.Core.Helpers;
using Qualatra.Core.Services;
using Qualatra.Infrastructure.Interfaces;
using Qualatra.Infrastructure.Validations;
using Qualatra.Infrastructure.ViewModels;
using Xamarin.Forms.GoogleMaps;
using static Qualatra.Core.Helpers.Constants;
using GeoPosition = Plugin.Geolocator.Abstractions.Position;

namespace Qualatra.ViewModels
{
	public partial class TiersEditPageViewModel : BasicEntityEditPageViewModel<Tiers>, IDestructible
	{
		/// <summary>
		/// Takes the permission, preference and user services from the dependency aggregate. A map
		/// type index of -1 means none is chosen yet, and SetMapType ignores it.
		/// </summary>
		public TiersEditPageViewModel(IDependencyAg dependencyAg,
			TiersValidator validator,
			ILocationService locationService) : base(dependencyAg, validator)
		{
			_locationService = locationService;
			_permissionService = dependencyAg.PermissionService;
			_settingService = dependencyAg.PrefsService;
			_userManagerService = dependencyAg.UserManager;

			SelectedMapTypeIndex = -1;
		}
		int _selectedMapTypeIndex;
		private void OnSelectedMapTypeIndexChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(SelectedMapTypeIndex))
				SetMapType();
		}

		public int SelectedMapTypeIndex
		{
			get => _selectedMapTypeIndex;
			set => SetProperty(ref _selectedMapTypeIndex, value, nameof(SelectedMapTypeIndex));
		}

		/// <summary>
		/// Picks the MapType whose underlying integer equals the index. For example, index 2
		/// selects the member with value 2. The choice is applied to the map and copied to
		/// AppSettings so that Destroy can save it. TiersMap must already exist.
		/// </summary>
		private void SetMapType()
		{
			if (SelectedMapTypeIndex == -1)
				return;

			var mapType = MapTypes.FirstOrDefault(t => (int)t == SelectedMapTypeIndex);

			TiersMap.MapType = mapType;
			AppSettings.DefaultMapType = (int)mapType;
		}
		ObservableCollection<MapType> _mapTypes;
		/// <summary>
		/// Created lazily and filled by LoadMapTypes only once location permission is granted.
		/// </summary>
		public ObservableCollection<MapType> MapTypes => _mapTypes ??= new ObservableCollection<MapType>();

		Map _map;
		public Map TiersMap
		{
			get => _map;
			set => SetProperty(ref _map, value, nameof(TiersMap));
		}
		private readonly ILocationService _locationService;
		private readonly IPermissionService _permissionService;
		private readonly IPrefsService _settingService;
		private readonly IUserManagerService _userManagerService;

		private void LoadMapTypes()
		{
			foreach (var mapType in Enum.GetValues(typeof(MapType)))
				MapTypes.Add((MapType)mapType);
		}

		protected override void Initialize(INavigationParameters parameters)
		{
			base.Initialize(parameters);

			// A default Id marks a new record, and its type must come from the navigation
			// parameters. Without that key an ArgumentException stops the initialization.
			if (CurrentEntity.Id == default)
			{
				if (parameters.ContainsKey(Constants.TiersTypeId))
					CurrentEntity.Type = (int)parameters[Constants.TiersTypeId];
				else
					throw new ArgumentException(Constants.DataCannotBeNull);
			}

			// The setter runs SetTarifId, which returns early here because the value already
			// equals TarifId.
			SelectedPriceIndex = CurrentEntity.TarifId;

			// This is async void and is not awaited, so the title and command states below are set
			// before the map exists.
			GetLocationPermissions();

			ConfigNavTitle();
			InvalidateCanExecuteCommands();
		}

		protected override void SaveEntity()
		{
			// IsDirty is raised only when the change tracker reports edits, and it is set before
			// the base save runs.
			if (CurrentEntity.CastToIChangeTrackable().IsChanged)
				CurrentEntity.IsDirty = true;

			base.SaveEntity();
		}

		protected override void CollectData(INavigationParameters parameters)
		{
			if (!parameters.Any())
				return;

			// The scan page hands the scanned text back under this key.
			if (parameters.ContainsKey(BarcodeParam))
			{
				var value = (string)parameters[BarcodeParam];

				QrCodeReceved(value);
			}
		}

		private void QrCodeReceved(string value)
		{
			// Empty values leave Code untouched, and anything else is stored trimmed.
			if (!value.HasValue())
				return;

			CurrentEntity.Code = value.Trim();
		}

		private async void GetUserLocation()
		{
			var position = await _locationService.GetCurrentLocation();

			// A failed lookup is shown as a toast, and a null position leaves the map with no
			// camera target or pin.
			if (position.Success == false)
			{
				NotifUserService.DisplayToast(TitleMap, position.GetAllMessagesFormatted());
				return;
			}

			var location = (GeoPosition)position.Data;

			if (location == null)
				return;

			SetCameraLocaction(location.Latitude, location.Longitude);

			SetNewPinMarker(location.Latitude, location.Longitude);
		}

		/// <summary>
		/// Uses the stored zoom level, so the zoom saved by Destroy is reused the next time the
		/// page opens.
		/// </summary>
		private void SetCameraLocaction(Position position) =>
			TiersMap.InitialCameraUpdate = CameraUpdateFactory.NewPositionZoom(position,
					   AppSettings.ZoomLevel);
		private void SetCameraLocaction(double latitude, double longitude) =>
			SetCameraLocaction(new Position(latitude, longitude));

		/// <summary>
		/// Builds the map once the location permission is granted: a positioned partner is shown
		/// at its pin, a new one at the device position.
		/// </summary>
		private async void GetLocationPermissions()
		{
			if (await _permissionService.CheckStatus(PermissionEnum.LocationWhenInUse) != PermissionStatus.Granted)
				return;
			LoadMapTypes();
			ConfigMap();
			// Both strings must parse with invariant culture. For example, "48.85" and "2.35"
			// place the pin there, while "48,85" fails and the device location is used instead.
			if (double.TryParse(CurrentEntity.Latitude, NumberStyles.Float, CultureInfo.InvariantCulture, out var latitude)
				&& double.TryParse(CurrentEntity.Longitude, NumberStyles.Float, CultureInfo.InvariantCulture, out var longitude))
			{
				SetCameraLocaction(latitude, longitude);
				SetNewPinMarker(latitude, longitude);
			}
			else
				GetUserLocation();
		}

		private void ConfigMap()
		{
			bool isTrafficEnabled = AppSettings.IsTrafficEnabled;

			TiersMap = new Map()
			{
				IsIndoorEnabled = true,
				UiSettings =
				{
					MyLocationButtonEnabled = true,
					ZoomControlsEnabled = true,
				},
				MyLocationEnabled = true,
				IsTrafficEnabled = isTrafficEnabled
			};

			// The handlers are attached only when the record is editable, so other users cannot
			// move the pin.
			if (CanEdit)
			{
				TiersMap.PinDragEnd += NewPinDragEnd;
				TiersMap.MapLongClicked += TiersMap_MapLongClicked;
			}
		}

		/// <summary>
		/// Records with no positive OriginId are always editable; otherwise the user needs the
		/// named access right.
		/// </summary>
		private bool CanEdit => CurrentEntity.OriginId <= 0 || _userManagerService.CanAccess("ModifTiersLocation");

		/// <summary>
		/// Writes invariant-culture strings so that GetLocationPermissions can parse them back on
		/// the next load.
		/// </summary>
		private void NewPinDragEnd(object sender, PinDragEventArgs e)
		{
			CurrentEntity.Latitude = e.Pin.Position.Latitude.ToString(CultureInfo.InvariantCulture);
			CurrentEntity.Longitude = e.Pin.Position.Longitude.ToString(CultureInfo.InvariantCulture);

			CurrentEntity.Positioned = true;
		}

		private void SetNewPinMarker(double latitude, double longitude)
		{
			Position position = new Position(latitude, longitude);

			SetNewPinMarker(position);
		}

		private void SetNewPinMarker(Position position)
		{
			// Clearing first keeps at most one pin on the map.
			TiersMap.Pins.Clear();

			// The pin is draggable only when editing is allowed. It is labelled with the name for
			// saved records and with a placeholder for new ones.
			Pin pin = new Pin()
			{
				IsDraggable = CanEdit,
				Label = CurrentEntity.Id > 0 ? CurrentEntity.Nom : MapPinNewTitle,
				Type = PinType.Place,
				Position = position,
			};

			TiersMap.Pins.Add(pin);
		}

		/// <summary>
		/// The sent state overrides add or modify in the title. An unrecognised type leaves the
		/// title empty.
		/// </summary>
		private void ConfigNavTitle()
		{
			var isSent = CurrentEntity.IsSent;
			var action = TitleAdd;

			if (isSent)
				action = "Appel✔";
			else
				if (CurrentEntity.Id > 0)
				action = TitleModify;

			if (CurrentEntity.Type == (int)Constants.TiersTypeEnum.Frns)
				Title = action + " " + TitleFournisseur;
			else
				if (CurrentEntity.Type == (int)Constants.TiersTypeEnum.Clis)
				Title = action + " " + TitleClient;
			else
				if (CurrentEntity.Type == (int)Constants.TiersTypeEnum.ClisFrns)
				Title = action + " " + TitleClisFrns;
			else
				Title = string.Empty;
		}

		DelegateCommand _getBarcodeCmd;
		public DelegateCommand GetBarcodeCommand => _getBarcodeCmd ?? (_getBarcodeCmd = new DelegateCommand(GetBarcode));
		/// <summary>
		/// Opens the scan page only if camera permission is granted, and the result returns through
		/// CollectData.
		/// </summary>
		async void GetBarcode()
		{
			var status = await _permissionService.CheckStatus(Constants.PermissionEnum.Camera);

			if (status != PermissionStatus.Granted)
				return;

			await NavigationService.NavigateAsync(Pages.PopScanPage, null, false, UseAnimation);
		}

		int _selectedPriceIndex;
		public int SelectedPriceIndex
		{
			get => _selectedPriceIndex;
			set
			{
				// SetTarifId runs even when the value did not change. It ignores negative indexes
				// and values equal to the current TarifId.
				SetProperty(ref _selectedPriceIndex, value, nameof(SelectedPriceIndex));

				SetTarifId();
			}
		}

		DelegateCommand _gotoTiersLocationCmd;
		public DelegateCommand GoToTiersLocationCommand => _gotoTiersLocationCmd ?? (_gotoTiersLocationCmd = new DelegateCommand(() => GotoTiersLocation(), () => true));
		public async void GotoTiersLocation()
		{
			// A failed attempt to open the location is reported in a dialog rather than a toast.
			var operationResult = await MapUtils.GotoTiersLocation(CurrentEntity.Latitude,
				CurrentEntity.Longitude,
				CurrentEntity.Nom);

			if (operationResult.Success == false)
				await NotifUserService.DisplayDialogAsync(TitleMap, operationResult.GetAllMessagesFormatted());
		}

		private void SetTarifId()
		{
			if (CurrentEntity == null || SelectedPriceIndex < 0 || CurrentEntity.TarifId == SelectedPriceIndex)
				return;

			CurrentEntity.TarifId = SelectedPriceIndex;
		}

		/// <summary>
		/// The zoom is saved only if the map was built, while the map type is saved in every case.
		/// </summary>
		public void Destroy()
		{
			if (TiersMap != null)
			{
				AppSettings.ZoomLevel = TiersMap.CameraPosition.Zoom;
				_settingService.SetDouble(PrefsZoomLevel, AppSettings.ZoomLevel);
			}

			_settingService.SetInt(PrefsDefaultMapType, AppSettings.DefaultMapType);
		}

		/// <summary>
		/// Moves the camera and the pin to the pressed point, then records it as the entity's
		/// position.
		/// </summary>
		private void TiersMap_MapLongClicked(object sender, MapLongClickedEventArgs e)
		{
			var lat = e.Point.Latitude;
			var lng = e.Point.Longitude;

			SetCameraLocaction(lat, lng);
			SetNewPinMarker(e.Point.Latitude, e.Point.Longitude);

			CurrentEntity.Longitude = e.Point.Longitude.ToString(CultureInfo.InvariantCulture);
			CurrentEntity.Latitude = e.Point.Latitude.ToString(CultureInfo.InvariantCulture);

			CurrentEntity.Positioned = true;
		}
	}
}
