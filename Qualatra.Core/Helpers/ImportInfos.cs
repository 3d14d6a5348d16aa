/*
 * Carries one Constants.SynchType value and one Constants.DataToGet value together as settable
 * properties.
 */
namespace Qualatra.Core.Helpers
{
    public class ImportInfos
    {
        public Constants.SynchType SynchType { get; set; }
        public Constants.DataToGet DataToGet { get; set; }
    }
}
