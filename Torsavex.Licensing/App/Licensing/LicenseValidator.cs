/*
 * Checks hardware identifiers for the licensing code. It holds a required system-information
 * source and turns any failure of the identifier check into a plain false result.
 */
using System;
using System.Text;

namespace App.Licensing
{
    internal sealed class LicenseValidator
    {
        public LicenseValidator(Torsavex.Licensing.ISystemInformation systemInformation)
        {
            // A null source is rejected at construction, so the field is set in every instance
            // that is created.
            if (systemInformation == null)
            {
                throw new ArgumentNullException(StringDecryptor.Decrypt(ResourceStrings.GetString(7643), 60426));
            }
            this.systemInformation = systemInformation;
        }

        public bool IsValidHardwareId(string hardwareId)
        {
            bool result;
            // Any exception thrown by HardwareId.IsValid is caught and treated as an invalid
            // identifier, so callers only ever see true or false.
            try
            {
                result = Torsavex.Licensing.HardwareId.IsValid(hardwareId);
            }
            catch (Exception)
            {
                result = false;
            }
            return result;
        }

        private Torsavex.Licensing.ISystemInformation systemInformation;
    }
}
