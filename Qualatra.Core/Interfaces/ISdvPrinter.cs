/*
 * Base printer contract: it sends raw bytes to a printer according to PrintParams and reports the
 * outcome.
 */
using Qualatra.Core.Entities.Extra;
using Qualatra.Core.Helpers;

namespace Qualatra.Core.Interfaces
{
    public interface ISdvPrinter
    {
        OperationResults PrintData(byte[] data, PrintParams printParams);
    }
}
