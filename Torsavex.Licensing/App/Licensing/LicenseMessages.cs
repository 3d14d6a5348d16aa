/*
 * Turns license outcomes into display text. GetStatusMessage maps each LicenseStatus to a message
 * string, and FormatMessage picks a template by key and fills in arguments. Every message and key
 * is read from a resource entry and passed through StringDecryptor.Decrypt at the moment of use,
 * so nothing is cached between calls.
 */
using Torsavex.Licensing;

namespace App.Licensing {
internal
static
class LicenseMessages
{
    public
    static
    string
    GetStatusMessage(LicenseStatus
    status)
    {
        switch (status)
        {
            case LicenseStatus.InternalError:
                return StringDecryptor.Decrypt(ResourceStrings.GetString(6168), 62374);
            case LicenseStatus.TimeRollback:
                return StringDecryptor.Decrypt(ResourceStrings.GetString(6095), 57727);
            case LicenseStatus.LicenseExpired:
                return StringDecryptor.Decrypt(ResourceStrings.GetString(6031), 57986);
            case LicenseStatus.BadLicenseFormat:
                return StringDecryptor.Decrypt(ResourceStrings.GetString(5985), 62121);
            case LicenseStatus.AssemblyNotLicensed:
                return StringDecryptor.Decrypt(ResourceStrings.GetString(5928), 63071);
            case LicenseStatus.AssemblyNotSigned:
                return StringDecryptor.Decrypt(ResourceStrings.GetString(5864), 63127);
            case LicenseStatus.NoSignature:
                return StringDecryptor.Decrypt(ResourceStrings.GetString(5806), 59857);
            case LicenseStatus.NoPublicKey:
                return StringDecryptor.Decrypt(ResourceStrings.GetString(5756), 62669);
            case LicenseStatus.InvalidSignature:
                return StringDecryptor.Decrypt(ResourceStrings.GetString(5671), 61497);
            case LicenseStatus.BadRestrictionFormat:
                return StringDecryptor.Decrypt(ResourceStrings.GetString(5651), 62424);
            case LicenseStatus.InvalidRestriction:
                return StringDecryptor.Decrypt(ResourceStrings.GetString(5558), 60673);
            case LicenseStatus.RestrictionExpired:
                return StringDecryptor.Decrypt(ResourceStrings.GetString(5444), 58524);
            case LicenseStatus.ComponentNotLicensed:
                return StringDecryptor.Decrypt(ResourceStrings.GetString(5394), 57665);
            case LicenseStatus.MultipleLicenseValidationErrors:
                return StringDecryptor.Decrypt(ResourceStrings.GetString(5329), 61529);
            // Valid has no message, and neither does any enum value not listed above. Callers get
            // an empty string rather than an exception, so an empty result cannot tell success
            // apart from an unmapped status.
            case LicenseStatus.Valid:
            default:
                return string.Empty;
        }
    }
    public
    static
    string
    FormatMessage(string
    key, params object[]
    args)
    {
        string
        message = null;
        // Keys are compared by ordinal string equality against decrypted values. A null or unknown
        // key matches neither branch and leaves message null, which ends in an empty return.
        if (key == StringDecryptor.Decrypt(ResourceStrings.GetString(5192), 59152))
            message = StringDecryptor.Decrypt(ResourceStrings.GetString(5083), 62651);
        else if (key == StringDecryptor.Decrypt(ResourceStrings.GetString(5133), 60494))
            message = StringDecryptor.Decrypt(ResourceStrings.GetString(4734), 60633);
        // string.Format throws FormatException if the chosen template refers to more placeholders
        // than args supplies.
        if (message != null)
            return string.Format(message, args);
        return string.Empty;
    }
}
}
