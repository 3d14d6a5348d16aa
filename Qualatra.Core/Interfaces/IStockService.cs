/*
 * Stock data service that recalculates stock and applies quantities given as a map from int keys
 * to double quantities.
 */
using System.Collections.Generic;
using Qualatra.Core.Helpers;
using Qualatra.Core.Services.Data;

namespace Qualatra.Core.Interfaces
{
    public interface IStockService : IDataService
    {
        OperationResults CalcStock();
        OperationResults UpdateStock(IDictionary<int, double> dico);
    }
}
