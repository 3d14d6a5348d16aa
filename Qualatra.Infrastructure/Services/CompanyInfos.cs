/*
 * Exposes company details as read-only properties, each forwarding to the same-named member of the
 * injected IAppSettings.
 */
using Qualatra.Core;

namespace Qualatra.Infrastructure.Services
{
    public class CompanyInfos
    {
        /// <summary>
        /// Every getter reads the settings on each access with no caching, so an updated setting
        /// shows on the next read.
        /// </summary>
        private IAppSettings _appSettings;

        public CompanyInfos(IAppSettings appSettings)
        {
            _appSettings = appSettings;
        }

        public string RaisonSociale
        {
            get { return _appSettings.RaisonSociale; }
        }

        public string Tel
        {
            get { return _appSettings.Tel; }
        }

        public string Fax
        {
            get { return _appSettings.Fax; }
        }

        public string Email
        {
            get { return _appSettings.Email; }
        }

        public string SiteWeb
        {
            get { return _appSettings.SiteWeb; }
        }

        public string Adresse
        {
            get { return _appSettings.Adresse; }
        }

        /// <summary>
        /// Compte1 and Compte2, like Footer1 to Footer3, are separate settings returned as stored,
        /// with no formatting or joining here.
        /// </summary>
        public string Compte1
        {
            get { return _appSettings.Compte1; }
        }

        public string Compte2
        {
            get { return _appSettings.Compte2; }
        }

        public string Line2
        {
            get { return _appSettings.Line2; }
        }

        public string Footer1
        {
            get { return _appSettings.Footer1; }
        }

        public string Footer2
        {
            get { return _appSettings.Footer2; }
        }

        public string Footer3
        {
            get { return _appSettings.Footer3; }
        }
    }
}
