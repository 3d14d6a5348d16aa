/*
 * Adds no members to ISdvPrinter; being its own type, it lets one printer implementation be
 * registered and resolved apart from the others.
 */
namespace Qualatra.Core.Interfaces
{
    public interface IBluetoothPrinter : ISdvPrinter
    {
    }
}
