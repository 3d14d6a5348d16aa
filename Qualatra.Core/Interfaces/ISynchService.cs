/*
 * Contract for data exchanges: receiving data described by ImportInfos, updating the product and
 * tiers lists, receiving chargements and commandes, and uploading photos for a list of product
 * ids.
 */
using System.Threading.Tasks;
using Qualatra.Core.Helpers;

namespace Qualatra.Core.Interfaces
{
    public interface ISynchService
    {
        Task ReceiveData(ImportInfos importInfos);
        Task UpdateListProduits();
        Task UpdateListTiers();
        Task ReceiveChargements();
        Task ReceiveCommandes();
        Task<OperationResults> UploadPhotos(System.Collections.Generic.List<int> prodIds);
    }
}
