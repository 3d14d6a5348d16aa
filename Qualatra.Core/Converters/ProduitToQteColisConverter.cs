/*
 * Works out a product's quantity in packages: for a product with a positive id it finds the
 * default packaging tied to the product's origin id and, if package quantities are enabled in
 * settings, divides the product quantity by the packaging factor. Otherwise it returns 0.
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
    public class ProduitToQteColisConverter : IValueConverter
    {
        private readonly IDataService _dataService;
        private readonly IAppSettings _appSettings;


        public ProduitToQteColisConverter(IDataService dataService, IAppSettings appSettings)
        {
            this._dataService = dataService;
            this._appSettings = appSettings;
        }
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Produit pr)
            {
                if (pr?.Id > 0)
                {
                    // Packaging is matched on OriginId rather than Id; the full match list is
                    // loaded before the first default one is picked.
                    var colis = _dataService.Get<Colisage>(c => c.ProduitOriginId == pr.OriginId, false).ToList().FirstOrDefault(c => c.IsDefault);

                    if (colis != null && _appSettings.UseQteColisIfProduitGereParColis)
                    {
                        // Example: Qte 12 with factor 4 returns 3; a zero factor falls through to
                        // the final return of 0.
                        if (colis.Facteur != 0)
                            return (pr.Qte / colis.Facteur);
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
