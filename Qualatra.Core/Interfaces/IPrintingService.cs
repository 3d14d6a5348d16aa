/*
 * Contract for printing entities identified by id, using PrintParams: transactions, labels, pieces
 * and barcodes. It can also send a file to the printer, and every call returns OperationResults.
 */
using Qualatra.Core.Entities.Extra;
using Qualatra.Core.Helpers;

namespace Qualatra.Core.Interfaces
{
    public interface IPrintingService
    {
        OperationResults PrintTransact(int id, PrintParams printParams);
        OperationResults PrintLabel(int id, PrintParams printParams);
        OperationResults PrintPiece(int id, PrintParams printParams);
        OperationResults SendFileToPrinter();
        OperationResults PrintCodeBarre(int id, PrintParams printParams);
    }
}
