/*
 * Extends Produit with two double quantities, QtePiece and QteDiff.
 */
namespace Qualatra.Core.Entities.Extra
{
	public class DispoInfos : Produit
	{
		public double QtePiece { get; set; }
		public double QteDiff { get; set; }
	}
}
