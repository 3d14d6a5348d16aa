/*
 * Contract returning the list of paired devices as Blue2thDevice entries.
 */
using System.Collections.Generic;
using Qualatra.Core.Helpers;

namespace Qualatra.Core.Services
{
    public interface IBlue2Th
    {
        IList<Blue2thDevice> GetPairedDevices();
    }
}
