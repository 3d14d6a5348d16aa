/*
 * Contract for importing data described by ImportInfos, and for importing a configuration from a
 * named local file; both are asynchronous and return OperationResults.
 */
using System.Threading.Tasks;
using Qualatra.Core.Helpers;

namespace Qualatra.Core.Interfaces
{
    public interface IDataImporter
    {
        Task<OperationResults> ImportData(ImportInfos importInfos);
        Task<OperationResults> LocallyImportConfig(string configFilename);
    }
}
