/*
 * Plain pick-list entry pairing an integer Id with a main label and a secondary label.
 */
namespace Qualatra.Core.Entities.Extra
{
    public class LookupItem
    {
        #region Properties(3) - public

        public int Id { get; set; }

        public string Label { get; set; }

        public string SubLabel { get; set; }

        #endregion Properties
    }
}
