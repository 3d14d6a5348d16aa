/*
 * Contract over print models: initialising them, by default after clearing a folder; fetching one
 * model by id or all models that match a predicate; and importing custom reports and the logo.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Qualatra.Core.Entities.Extra;
using Qualatra.Core.Helpers;

namespace Qualatra.Core.Interfaces
{
    public interface IPrintReports
    {
        PrintModel GetModel(string id);
        Task<OperationResults> Init(bool cleanFolder = true);
        IList<PrintModel> GetModels(Func<PrintModel, bool> predicate);
        Task<OperationResults> ImportReportsPerso();
        Task<OperationResults> ImportLogo();
    }
}
