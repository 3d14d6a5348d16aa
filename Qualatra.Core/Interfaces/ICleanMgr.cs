/*
 * Contract with a single parameterless Clean operation that returns nothing, so callers get no
 * result to check.
 */
namespace Qualatra.Core.Interfaces
{
    public interface ICleanMgr
    {
        void Clean();
    }
}
