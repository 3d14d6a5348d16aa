/*
 * Plain record of indices, lengths and strings (Data, FullContent) with a Constants.HolderType
 * value; none of the values are checked against each other here.
 */
using Qualatra.Core.Helpers;

namespace Qualatra.Core.Entities.Extra
{
    public class meta
    {
        #region Properties(7) - public

        public int DataLen { get; set; }

        public string Data { get; set; }

        public int EndIdx { get; set; }

        public string FullContent { get; set; }

        public Constants.HolderType HldrType { get; set; }

        public int LenWithSymbol { get; set; }

        public int StartIdx { get; set; }

        #endregion Properties
    }
}
