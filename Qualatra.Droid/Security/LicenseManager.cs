/*
 * Checks a stored XML license and limits features by the number of stored items. Validate reads
 * the license text from secure storage and has the licensing library validate it. It then requires
 * one license field to equal the device identifier that is also kept in secure storage. Every
 * outcome publishes a LicenseValidationEvent with true or false. The last parsed license stays in
 * a field that LicenseSummary reads, so the summary is empty until Validate has parsed one.
 * CanAccess validates again on each call and then checks the item limit for the given context.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Torsavex.Licensing;
using Prism.Events;
using Qualatra.Core;
using Qualatra.Core.Entities;
using Qualatra.Core.Entities.Extra;
using Qualatra.Core.Events;
using Qualatra.Core.Extensions;
using Qualatra.Core.Helpers;
using Qualatra.Core.Security;
using Qualatra.Core.Services.Data;
using Xamarin.Essentials;

namespace Qualatra.Droid.Security
{
    public class LicenseManager : ILicenseManager
    {
        private readonly IDataService dataService;
        private readonly IEventAggregator eventAggregator;
        /// <summary>
        /// Set as soon as parsing succeeds and before the identifier check, so it can hold a
        /// license that then failed validation; a parse failure keeps the earlier value.
        /// </summary>
        private ILicense _license;

        public LicenseManager(IDataService dataService, IEventAggregator eventAggregator)
        {
            this.dataService = dataService;
            this.eventAggregator = eventAggregator;
        }

        /// <summary>
        /// Runs a full Validate, with its secure storage reads and published event, on every call.
        /// </summary>
        public async Task<bool> IsLicValid()
        {
            var operResults = await Validate();
            return operResults.Success;
        }

        public async Task<OperationResultsWithData> Validate()
        {
            OperationResultsWithData operResult = new OperationResultsWithData();
            try
            {
                string licenseContent = await SecureStorage.GetAsync(Constants.PrefsLicenseContent);

                if (string.IsNullOrEmpty(licenseContent))
                    return GetInvalidedLicense(Constants.DataCannotBeNull);

                var XMLManager = new XmlLicenseManager();
                _license = XMLManager.Validate(licenseContent);

                var auth = _license.Fields.FirstOrDefault(f => f.Name == Constants.LicenseDataFieldName);

                var uuid = await SecureStorage.GetAsync(Constants.uuid);

                // A missing field or a different identifier yields the generic invalid-license
                // message.
                if (auth == null || auth.Value != uuid) return GetInvalidedLicense(null);

                Validated(true);
                return operResult;
            }
            catch (Exception)
            {
                // Parse errors, storage errors and a license with null Fields all end here as
                // invalid.
                return GetInvalidedLicense(null);
            }
        }

        private OperationResultsWithData GetInvalidedLicense(string msg = null)
        {
            OperationResultsWithData operResults = new OperationResultsWithData();
            Validated(false);
            operResults.Success = false;
            // Every caller except the empty-content case passes null, so the generic
            // invalid-license text is used for them.
            operResults.AddMessage(msg.HasValue() ? msg : Constants.InvalidLicense);

            return operResults;
        }

        private void Validated(bool validated)
        {
            eventAggregator.GetEvent<LicenseValidationEvent>().Publish(validated);
        }

        /// <summary>
        /// Returns an empty LicInfos when no license has been parsed. Otherwise it copies the id,
        /// licensee name and type, plus whichever of four optional fields are present.
        /// </summary>
        public LicInfos LicenseSummary()
        {
            if (_license == null)
            {
                return new LicInfos();
            }

            var info = new LicInfos {Id = _license.Id, Name = _license.Licensee?.Name, Type = _license.Type};

            var purchaseDateField = _license.Fields.FirstOrDefault(f => f.Name == Constants.PurchaseDateField);
            if (purchaseDateField != null)
            {
                // The invariant "d" pattern is MM/dd/yyyy; any other layout throws
                // FormatException, which is not caught here.
                DateTime purchaseDate = DateTime.ParseExact(purchaseDateField.Value, "d", CultureInfo.InvariantCulture);
                info.PurchaseDate = purchaseDate; 
            }

            var customLicenseId = _license.Fields.FirstOrDefault(f => f.Name == Constants.Index);
            if (customLicenseId != null)
            {
                info.Index = customLicenseId.Value;
            }
            var email = _license.Fields.FirstOrDefault(f => f.Name == Constants.Email);
            if (email != null)
            {
                info.Email = email.Value;
            }
            var deviceidfield = _license.Fields.FirstOrDefault(f => f.Name == Constants.Dgem);
            if (deviceidfield != null)
            {
                info.Em = deviceidfield.Value;
            }
            return info;

        }

        /// <summary>
        /// An invalid license fails with no message of its own; a valid one returns the result of
        /// the context check.
        /// </summary>
        public async Task<OperationResults> CanAccess(Constants.Context ctxt ) 
        {
            if (await IsLicValid())
            {
                var operResults = new OperationResults();

                operResults = CheckCtxt(ctxt);

                return operResults;
            }

            return new OperationResults() {Success = false};
        }

        /// <summary>
        /// Each known context compares the count of stored records with its cap and refuses once
        /// the count has reached it. With a cap of N and N records already stored, the result fails
        /// with MaxReached, so at most N records pass this check.
        /// </summary>
        private OperationResults CheckCtxt(Constants.Context ctxt)
        {
            OperationResults operResults = new OperationResults();
            switch (ctxt)
            {
                case Constants.Context.Piece:
                    bool maxpiece = dataService.ItemsCount<Piece>() >= Constants.MaxPiece;
                    if (maxpiece)
                    {
                        operResults.Success = false;
                        operResults.AddMessage(Constants.MaxReached);
                        return operResults;
                    }
                    break;
                case Constants.Context.Chargement:
                    // Only pieces flagged IsChrgDechrg count towards the loading limit.
                    bool maxchrg = dataService.ItemsCount<Piece>(x => x.IsChrgDechrg) >= Constants.MaxChargement;
                    if (maxchrg)
                    {
                        operResults.Success = false;
                        operResults.AddMessage(Constants.MaxReached);
                        return operResults;
                    }
                    break;
                case Constants.Context.Inv:
                    bool maxdetinv = dataService.ItemsCount<InventaireDetail>() >= Constants.MaxDetInv;
                    if (maxdetinv)
                    {
                        operResults.Success = false;
                        operResults.AddMessage(Constants.MaxReached);
                        return operResults;
                    }
                    break;
                case Constants.Context.Prods:
                    bool maxprod = dataService.ItemsCount<Produit>() >= Constants.MaxProds;
                    if (maxprod)
                    {
                        operResults.Success = false;
                        operResults.AddMessage(Constants.MaxReached);
                        return operResults;
                    }
                    break;
                case Constants.Context.Tiers:
                    bool maxtiers = dataService.ItemsCount<Tiers>() >= Constants.MaxTiers;
                    if (maxtiers)
                    {
                        operResults.Success = false;
                        operResults.AddMessage(Constants.MaxReached);
                        return operResults;
                    }
                    break;
                // A context that has no limit case fails with the unknown-error message instead of
                // being allowed.
                default:
                    operResults.Success = false;
                    operResults.AddMessage(Constants.TrialVersionUnkownError);
                    break;
            }
            return operResults;
        }
    }
}
