/*
 * Plain data for a request: a full name, an email address and a free-text description.
 */
namespace Qualatra.Core.Entities.Extra
{
    public class LicRequest
    {
        #region Properties(3) - public

        public string Description  { get; set; }

        public string Email  { get; set; }

        public string FullName  { get; set; }

        #endregion Properties
    }
}
