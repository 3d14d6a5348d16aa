/*
 * Emits an ExpressionNode of four entries in fixed order: the tag wrapped in a new IntLiteral,
 * then target, argument and receiver.
 */
namespace App.Licensing
{
	internal sealed class IndexedExpression : Expression2
	{
		private readonly int tag;

		private readonly IntLiteral target;

		private readonly IntLiteral argument;

		private readonly IntLiteral receiver;

		public override IExpressionNode ToAsn1Object()
		{
			return new ExpressionNode(new Expression2[]
			{
				new IntLiteral(this.tag),
				this.target,
				this.argument,
				this.receiver
			});
		}
	}
}
