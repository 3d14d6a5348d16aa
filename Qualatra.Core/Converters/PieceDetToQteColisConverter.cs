/*
 * Converts a piece detail line into a quantity of packages: it looks up the default packaging of
 * the line's original product through the data service and, when the package-quantity setting is
 * on, divides the line quantity by that packaging's factor. Any case that cannot be computed
 * returns 0.
 */
using System;
using System.Globalization;
using System.Linq;
using Qualatra.Core.Entities;
using Qualatra.Core.Extensions;
using Qualatra.Core.Helpers;
using Qualatra.Core.Services.Data;
using Xamarin.Forms;

namespace Qualatra.Core.Converters
{
    public class PieceDetToQteColisConverter : IValueConverter
    {
        private readonly IDataService _dataService;
        private readonly IAppSettings _appSettings;


        public PieceDetToQteColisConverter(IDataService dataService, IAppSettings appSettings)
        {
            this._dataService = dataService;
            this._appSettings = appSettings;
        }
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is PieceDetail pieceDet)
            {
                // Lines without a positive product id skip the lookup and return 0.
                if (pieceDet?.ProduitId > 0)
                {
                    // Packaging is matched on ProduitOrigId, not ProduitId; all matches are loaded
                    // before the first default one is taken, so with several defaults the first in
                    // query order wins.
                    var colis = _dataService.Get<Colisage>(c => c.ProduitOriginId == pieceDet.ProduitOrigId, false).ToList().FirstOrDefault(c => c.IsDefault);

                    if (colis != null && _appSettings.UseQteColisIfProduitGereParColis)
                    {
                        // The zero check keeps the division from running on a factor of 0;
                        // example: Qte 24 with factor 6 returns 4.
                        if (colis.Facteur != 0)
                            return (pieceDet.Qte / colis.Facteur);
                    }
                }
            }
            return 0;

        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
