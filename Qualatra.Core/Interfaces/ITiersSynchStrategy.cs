/*
 * Adds no members to ISynchStrategy; being its own type, it lets one Synch implementation be
 * registered and resolved apart from the other strategies.
 */
namespace Qualatra.Core.Interfaces.Synch
{
    public interface ITiersSynchStrategy : ISynchStrategy
    {
    }
}
