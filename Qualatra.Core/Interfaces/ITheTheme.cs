/*
 * Contract with a single SetTheme call that returns nothing.
 */
namespace Qualatra.Core.Interfaces
{
    public interface ITheTheme
    {
        void SetTheme();
    }
}
