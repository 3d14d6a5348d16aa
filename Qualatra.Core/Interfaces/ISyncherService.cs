/*
 * Runs a synchronisation chosen by a Constants.SrcSynch value, optionally with a list of ids.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Qualatra.Core.Helpers;

namespace Qualatra.Core.Services.Data
{
    public interface ISyncherService
    {
        Task Synch(Constants.SrcSynch srcSynch, IList<int> ids = null);
    }
}
