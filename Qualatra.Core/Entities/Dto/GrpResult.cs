/*
 * Data holder pairing a label with a unit price, quantity and subtotal.
 */
namespace Qualatra.Core.Entities.Dto
{
	public class GrpResult
	{
		public string label { get; set; }

		public decimal Pu { get; set; }

		public double Qte { get; set; }

		public decimal SubTotal { get; set; }
	}
}
