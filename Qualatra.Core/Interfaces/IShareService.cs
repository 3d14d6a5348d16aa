/*
 * Contract for sharing a piece or a transaction, each identified by its id.
 */
using System.Threading.Tasks;

namespace Qualatra.Core.Services
{
    public interface IShareService
    {
        Task SharePiece(int pieceId);
        Task ShareTransaction(int transId);
    }
}
