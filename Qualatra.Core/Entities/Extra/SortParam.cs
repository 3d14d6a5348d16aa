/*
 * Plain record naming a sort by a context string, an integer sort type id and a string field id.
 */
namespace Qualatra.Core.Entities.Extra
{
    public class SortParam
    {
        #region Properties(3) - public

        public string Context { get; set; }

        public int SorttypeId { get; set; }

        public string SortFieldId { get; set; }


        #endregion Properties
    }
}
