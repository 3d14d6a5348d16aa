/*
 * A single asynchronous synchronisation operation that can be given a list of entity ids; the list
 * is null by default.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Qualatra.Core.Helpers;

namespace Qualatra.Core.Interfaces.Synch
{
    public interface ISynchStrategy
    {
        Task<OperationResults> Synch(IList<int> entitiesIds = null);
    }
}
