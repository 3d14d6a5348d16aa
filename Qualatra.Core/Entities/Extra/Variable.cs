/*
 * Mutable pair of a string key and a string value.
 */
namespace Qualatra.Core.Entities.Extra
{
    public class Variable
    {
        public string Key { get; set; }

        public string Value { get; set; }

    }
}
