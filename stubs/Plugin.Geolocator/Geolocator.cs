// Stand-in for Plugin.Geolocator: the device position is the one the host's environment sets in
// QUALATRA_GPS as "latitude,longitude" (invariant culture); without it there is no GPS and no position.
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }

    public interface IGeolocator
    {
        double DesiredAccuracy { get; set; }
        bool IsGeolocationAvailable { get; }
        bool IsGeolocationEnabled { get; }
        Task<Position> GetLastKnownLocationAsync();
        Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false);
    }
}

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        private static IGeolocator _current;

        public static IGeolocator Current => _current ??= new GeolocatorImplementation();
    }

    public class GeolocatorImplementation : IGeolocator
    {
        public double DesiredAccuracy { get; set; }

        public bool IsGeolocationAvailable => Read() != null;

        public bool IsGeolocationEnabled => Read() != null;

        public Task<Position> GetLastKnownLocationAsync() => Task.FromResult(Read());

        /// <summary>
        /// The timeout, token and heading are ignored, DesiredAccuracy is never read, and the task
        /// is already complete, unlike the plugin, which waits for a location fix.
        /// </summary>
        public Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false) =>
            Task.FromResult(Read());

        private static Position Read()
        {
            var parts = (Environment.GetEnvironmentVariable("QUALATRA_GPS") ?? "").Split(',');
            return parts.Length == 2
                   && double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var lat)
                   && double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var lon)
                ? new Position(lat, lon)
                : null;
        }
    }
}
