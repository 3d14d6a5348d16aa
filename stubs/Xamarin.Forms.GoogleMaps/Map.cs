// Stand-in for Xamarin.Forms.GoogleMaps.Map: a plain view holding pins, map type, settings and camera; the camera sits where the
// last camera update put it, and the pin/map events are raised only by what calls the Send* methods (a native map would).
using System;
using System.Collections.ObjectModel;

namespace Xamarin.Forms.GoogleMaps
{
    /// <summary>
    /// Camera moves take effect at once with no animation and keep only the position and zoom. The
    /// GoogleMaps view also tracks bearing and tilt.
    /// </summary>
    public enum MapType { Street, Satellite, Hybrid, Terrain, None }

    public class UiSettings
    {
        public bool MyLocationButtonEnabled { get; set; }
        public bool ZoomControlsEnabled { get; set; }
    }

    public class Map : View
    {
        public static readonly BindableProperty MapTypeProperty = BindableProperty.Create(nameof(MapType), typeof(MapType), typeof(Map), default(MapType));
        public static readonly BindableProperty IsIndoorEnabledProperty = BindableProperty.Create(nameof(IsIndoorEnabled), typeof(bool), typeof(Map), false);
        public static readonly BindableProperty IsTrafficEnabledProperty = BindableProperty.Create(nameof(IsTrafficEnabled), typeof(bool), typeof(Map), false);
        public static readonly BindableProperty MyLocationEnabledProperty = BindableProperty.Create(nameof(MyLocationEnabled), typeof(bool), typeof(Map), false);
        /// <summary>
        /// Every later change of InitialCameraUpdate also moves the camera here, whereas the
        /// GoogleMaps view applies it only when the map is first shown.
        /// </summary>
        public static readonly BindableProperty InitialCameraUpdateProperty = BindableProperty.Create(nameof(InitialCameraUpdate), typeof(CameraUpdate), typeof(Map),
            propertyChanged: (b, o, n) => ((Map)b).MoveCamera((CameraUpdate)n));

        public event EventHandler<PinClickedEventArgs> PinClicked;
        public event EventHandler<PinDragEventArgs> PinDragEnd;
        public event EventHandler<MapLongClickedEventArgs> MapLongClicked;

        public ObservableCollection<Pin> Pins { get; } = new ObservableCollection<Pin>();
        public UiSettings UiSettings { get; } = new UiSettings();
        public CameraPosition CameraPosition { get; private set; } = new CameraPosition(default(Position), 0);

        public MapType MapType { get => (MapType)GetValue(MapTypeProperty); set => SetValue(MapTypeProperty, value); }
        public bool IsIndoorEnabled { get => (bool)GetValue(IsIndoorEnabledProperty); set => SetValue(IsIndoorEnabledProperty, value); }
        public bool IsTrafficEnabled { get => (bool)GetValue(IsTrafficEnabledProperty); set => SetValue(IsTrafficEnabledProperty, value); }
        public bool MyLocationEnabled { get => (bool)GetValue(MyLocationEnabledProperty); set => SetValue(MyLocationEnabledProperty, value); }
        public CameraUpdate InitialCameraUpdate { get => (CameraUpdate)GetValue(InitialCameraUpdateProperty); set => SetValue(InitialCameraUpdateProperty, value); }

        public void MoveCamera(CameraUpdate update)
        {
            if (update == null) return;
            CameraPosition = new CameraPosition(update.Position, update.Zoom);
            OnPropertyChanged(nameof(CameraPosition));
        }

        public void SendPinClicked(Pin pin) => PinClicked?.Invoke(this, new PinClickedEventArgs(pin));

        public void SendPinDragEnd(Pin pin, Position position)
        {
            pin.Position = position;
            PinDragEnd?.Invoke(this, new PinDragEventArgs(pin));
        }

        public void SendMapLongClicked(Position point) => MapLongClicked?.Invoke(this, new MapLongClickedEventArgs(point));
    }
}
