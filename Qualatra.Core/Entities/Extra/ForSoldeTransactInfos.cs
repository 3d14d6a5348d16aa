/*
 * Groups a transaction id with its decimal Montant, TiersId, and IsEnc and IsSent flags.
 */
namespace Qualatra.Core.Entities.Extra
{
	public class ForSoldeTransactInfos
	{
		public int TransactId { get; set; }
		public decimal Montant { get; set; }
		public int TiersId { get; set; }
		public bool IsEnc { get; set; }
		public bool IsSent { get; set; }
	}
}
