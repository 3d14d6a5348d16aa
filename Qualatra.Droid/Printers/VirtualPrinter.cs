/*
 * Holds an output byte array that only this class can set.
 */
namespace Qualatra.Droid.Printers
{
    public class VirtualPrinter
    {
        public byte[] Output { get; private set; }
    }
}
