/*
 * Reads and writes a debug flag kept in the current application's resources under the key
 * "IsDebug".
 */
namespace Qualatra
{
    public static class ResourceKeys
    {
        public static bool IsDebug
        {
            // The unboxing cast throws if the entry is absent or not a bool.
            get => (bool)Prism.PrismApplicationBase.Current.Resources[nameof(IsDebug)];
            set => Prism.PrismApplicationBase.Current.Resources[nameof(IsDebug)] = value;
        }
    }
}
