// Stand-in for the Xamarin.Forms.GoogleMaps model types the app uses: Position, Pin, PinType, BitmapDescriptor(Factory),
// CameraUpdate(Factory), CameraPosition, the event args, and the Android initialiser (nothing to set up headless).
using System;

namespace Xamarin.Forms.GoogleMaps
{
    /// <summary>
    /// Pin here is a plain class that raises no property changes, unlike the library's bindable
    /// Pin. Changing a pin after it is added notifies nothing.
    /// </summary>
    public readonly struct Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }

    public enum PinType { Generic, Place }

    public class Pin
    {
        public Position Position { get; set; }
        public BitmapDescriptor Icon { get; set; }
        public string Label { get; set; }
        public string Address { get; set; }
        public PinType Type { get; set; }
        public object Tag { get; set; }
        public bool IsDraggable { get; set; }
    }

    public class BitmapDescriptor
    {
        internal BitmapDescriptor(Color color) { Color = color; }
        public Color Color { get; }
    }

    public static class BitmapDescriptorFactory
    {
        /// <summary>
        /// Only the colour is kept; this stub offers no image-based descriptors.
        /// </summary>
        public static BitmapDescriptor DefaultMarker(Color color) => new BitmapDescriptor(color);
    }

    public class CameraPosition
    {
        public CameraPosition(Position target, double zoom)
        {
            Target = target;
            Zoom = zoom;
        }

        public Position Target { get; }
        public double Zoom { get; }
    }

    public class CameraUpdate
    {
        internal CameraUpdate(Position position, double zoom)
        {
            Position = position;
            Zoom = zoom;
        }

        public Position Position { get; }
        public double Zoom { get; }
    }

    public static class CameraUpdateFactory
    {
        public static CameraUpdate NewPositionZoom(Position position, double zoom) => new CameraUpdate(position, zoom);
    }

    public class PinClickedEventArgs : EventArgs
    {
        public PinClickedEventArgs(Pin pin) { Pin = pin; }
        public Pin Pin { get; }
    }

    public class PinDragEventArgs : EventArgs
    {
        public PinDragEventArgs(Pin pin) { Pin = pin; }
        public Pin Pin { get; }
    }

    public class MapLongClickedEventArgs : EventArgs
    {
        public MapLongClickedEventArgs(Position point) { Point = point; }
        public Position Point { get; }
    }
}

namespace Xamarin
{
    public static class FormsGoogleMaps
    {
        public static void Init(object activity, object bundle) { }
    }
}
