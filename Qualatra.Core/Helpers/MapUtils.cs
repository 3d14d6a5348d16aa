/*
 * Opens the device's map application at a given position, with driving navigation and the supplied
 * label, through Xamarin.Essentials. The string overload first parses the coordinates and returns
 * a failure without opening anything if they are missing or unparseable, using the same message
 * for both. The double overload opens the map directly. Both return a success result once the map
 * request completes, and exceptions from the map launch are not caught.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Qualatra.Core.Helpers
{
    public static class MapUtils
    {
        public static async Task<OperationResults> GotoTiersLocation(string latitude, string longitude, string displayText)
        {
            OperationResults opResult = new OperationResults();

            if (string.IsNullOrEmpty(latitude) || string.IsNullOrEmpty(longitude))
            {
                opResult.Success = false;
                opResult.AddMessage("Les coordonnées du tiers ne sont pas valides ou incompletes");
                return opResult;
            }

            // Parsing uses the invariant culture with NumberStyles.Float, so "48.85" parses but
            // "48,85" fails. No range check is made on the parsed values.
            if (double.TryParse(latitude, System.Globalization.NumberStyles.Float, CultureInfo.InvariantCulture, out double lat) == false || double.TryParse(longitude, System.Globalization.NumberStyles.Float, CultureInfo.InvariantCulture, out double lon) == false)
            {
                opResult.Success = false;
                opResult.AddMessage("Les coordonnées du tiers ne sont pas valides ou incompletes");
                return opResult;
            }

            var location = new Location(lat, lon);
            var options = new MapLaunchOptions { Name = displayText, NavigationMode = NavigationMode.Driving };
            await location.OpenMapsAsync(options);

            return opResult;
        }

        public static async Task<OperationResults> GotoTiersLocation(double latitude, double longitude, string displayText)
        {
            OperationResults opResult = new OperationResults();

            var location = new Location(latitude, longitude);
            var options = new MapLaunchOptions { Name = displayText, NavigationMode = NavigationMode.Driving };
            await location.OpenMapsAsync(options);

            return opResult;
        }
    }
}
