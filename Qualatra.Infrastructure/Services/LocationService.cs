/*
 * Checks whether a point lies within a tolerated distance of the device or of a landmark, and
 * reads the device position that the check needs. String coordinates are parsed with the invariant
 * culture and passed to the numeric overload. That overload fetches the current position and hands
 * both points to the synchronous overload to measure. GetCurrentLocation shows a loading indicator
 * while it runs, prefers a cached fix when the preferences ask for it, and turns failures into an
 * unsuccessful result with a user message instead of throwing.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;
using Qualatra.Core.Helpers;
using Qualatra.Core.Services;
using Qualatra.Infrastructure.Interfaces;

namespace Qualatra.Infrastructure.Services
{
    public class LocationService : ILocationService
    {
        private readonly IGeolocator _geolocator;
        private readonly INotifUserService _notifUserService;
        private readonly IPrefsService _prefsService;

        public LocationService(
            IGeolocator geolocator,
            INotifUserService notifUserService,
            IPrefsService prefsService)
        {
            _geolocator = geolocator;
            _notifUserService = notifUserService;
            _prefsService = prefsService;
        }

        /// <summary>
        /// Returns false rather than throwing when no geolocator was injected.
        /// </summary>
        public bool IsGeolocationEnabled => _geolocator?.IsGeolocationEnabled ?? false;

        /// <summary>
        /// If Utils.Distance fails, its own messages are passed through; if the point is too far,
        /// Constants.OutOfScoup is added instead.
        /// </summary>
        public OperationResults WithinArea(double latitude1, double longitude1, double landmarkLatitude, double landmarkLongitude, double toleratedDistance)
        {
            var results = new OperationResults();

            var distanceResults = Utils.Distance(latitude1, longitude1, landmarkLatitude, landmarkLongitude);
            if (distanceResults.Success)
            {
                // A distance equal to the tolerance counts as inside. With a tolerance of 100, a
                // distance of 100 returns the fresh result, while 100.5 falls through to the
                // out-of-scope message.
                if (!((double)distanceResults.Data > toleratedDistance))
                {
                    return results;
                }

                results.Success = false;
                results.AddMessage(Constants.OutOfScoup);
                return results;
            }

            results.Success = false;
            results.AddMessage(distanceResults.GetAllMessagesFormatted());
            return results;
        }

        public async Task<OperationResults> WithinArea(double latitude, double longitude, double toleratedDistance)
        {
            var results = new OperationResults();

            // A tolerance of zero, or within Constants.EpsilonDouble of zero, turns the area check
            // off: the fresh result comes back at once and no position is read.
            if(Math.Abs(toleratedDistance) < Constants.EpsilonDouble)
            {
                return results;
            }

            var locationResults = await GetCurrentLocation();
            if (!results.Success)
            {
                return results;
            }

            // GetCurrentLocation leaves Data null on each of its failure paths, so a failed fix
            // ends here with the check-parameters message.
            var position = (Position)locationResults.Data;
            if (position == null)
            {
                results.Success = false;
                results.AddMessage(Constants.InvalidGeolocDataCheckParams);
                return results;
            }

            // The given point goes in as the first coordinates and the device position as the
            // landmark.
            return WithinArea(latitude, longitude, position.Latitude, position.Longitude, toleratedDistance);
        }
       
        public async Task<OperationResults> WithinArea(string latitude, string longitude, double toleratedDistance = 100)
        {
            var results = new OperationResults();
          
            // With the invariant culture, a dot is the only decimal separator. "48.85" parses,
            // while "48,85" fails because NumberStyles.Float allows no group separators, so the
            // result reports Constants.InvalidGeolocData.
            var succesLat = double.TryParse(latitude, NumberStyles.Float, CultureInfo.InvariantCulture, out double doubleLatitude);         
            var succesLong = double.TryParse(longitude, NumberStyles.Float, CultureInfo.InvariantCulture, out double doubleLongitude);

            if (!succesLat || !succesLong)
            {
                results.Success = false;
                results.AddMessage(Constants.InvalidGeolocData);
                return results;
            }

            return await WithinArea(doubleLatitude, doubleLongitude, toleratedDistance);
        }

        public async Task<OperationResultsWithData> GetCurrentLocation()
        {
            var results = new OperationResultsWithData()
            {
                Data = null
            };

            try
            {
                // The using block disposes the loading indicator on every exit, including the
                // early returns and an exception caught below.
                using (var progress = _notifUserService.DisplayLoading(Constants.LoadingMessage))
                {
                    // With the cached preference on, a non-null last known location is returned
                    // without checking availability or setting accuracy. A null one falls through
                    // to a live fix.
                    if (_prefsService.GetBool(Constants.PrefsIsUseCached, false)) // cached position
                    {
                        var cachedPosition = await _geolocator.GetLastKnownLocationAsync();

                        if (cachedPosition != null)
                        {
                            results.Data = cachedPosition;
                            return results;
                        }
                    }

                    _geolocator.DesiredAccuracy = _prefsService.GetDouble(Constants.PrefsDesiredAccuracy, 0);               

                    if (!_geolocator.IsGeolocationAvailable || !_geolocator.IsGeolocationEnabled)
                    {
                        results.Success = false;
                        results.AddMessage(Constants.MaterielGps);
                        results.Data = null;
                        return results;
                    }

                    var timeoutGetPosition = _prefsService.GetDouble(Constants.PrefsTimeoutGetCurrentPosition, 0);

                    var position = await _geolocator.GetPositionAsync(TimeSpan.FromSeconds(timeoutGetPosition), null, true); // current position
                    if (position == null)
                    {
                        results.Success = false;
                        results.AddMessage(Constants.InvalidGeolocData);
                        results.Data = null;
                    }
                    else
                    {
                        results.Data = position;
                    }
                }
            }
            catch (Exception)
            {
                // Any exception from the geolocator, including one from the cached read, is
                // reported as Constants.UnableToGetPosition with Data cleared, not rethrown.
                results.Success = false;
                results.AddMessage(Constants.UnableToGetPosition);
                results.Data = null;
            }

            return results;
        }
    }
}
