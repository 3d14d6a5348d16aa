using Qualatra.Core.Entities;
using Qualatra.Core.Extensions;
using Qualatra.Core.Services;
using Qualatra.Core.Services.Data;

namespace Qualatra.Infrastructure.Services
{
    /// <summary>
    /// Holds a global balance together with an old and a new balance value; no logic runs here.
    /// </summary>
    public class SoldeInfos
    {
        public decimal SoldeGlobal { get; set; }

        public decimal OldSolde { get; set; }
        public decimal NewSolde { get; set; }
    }
}
