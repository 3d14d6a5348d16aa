/*
 * Groups a TiersId with the decimal amounts PieceNet and Versement, an IsEntree flag and a
 * TiersTypeEnum value.
 */
using static Qualatra.Core.Helpers.Constants;

namespace Qualatra.Core.Entities.Extra
{
	public class ForSoldeInfos
	{
		public int TiersId { get; set; }
		public decimal PieceNet { get; set; }
		public decimal Versement { get; set; }
		public bool IsEntree { get; set; }
		public TiersTypeEnum TypeTiers { get; set; }
	}
}
