/*
 * Emits an ExpressionNode of two entries, operand first and name second.
 */
namespace App.Licensing
{
	internal sealed class PairExpression : Expression2
	{
		private readonly Operand operand;

		private readonly Identifier name;

		public override IExpressionNode ToAsn1Object()
		{
			return new ExpressionNode(new Expression2[]
			{
				this.operand,
				this.name
			});
		}
	}
}
