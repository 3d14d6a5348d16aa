/*
 * Data service for inventories. It extends IDataService with SetCurrentInv, which selects an
 * inventory by id, and with operations for totalling, importing products under a quantity option,
 * looking up or checking a product's line, cancelling all quantities, changing a line's state and
 * deleting by id.
 */
using System.Threading.Tasks;
using Qualatra.Core.Entities;
using Qualatra.Core.Entities.Extra;
using Qualatra.Core.Helpers;

namespace Qualatra.Core.Services.Data
{
    public interface IInventaireDataService : IDataService
    {
        void SetCurrentInv(int invId);
        OperationResults CalcTotal();
        Task<OperationResults> ImportProds(InvImportParam data, Constants.InvImportQteOption qteOpt);
        InventaireDetail GetDetailByProduitId(int produitId);
        OperationResultsWithData CheckExistence(int produitId);
        bool CancelAllQtes();
        bool ChangeState(int detailId);
        bool Delete(int id);
    }
}
