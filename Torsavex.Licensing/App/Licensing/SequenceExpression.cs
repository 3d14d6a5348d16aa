/*
 * Emits an ExpressionNode built from its six IntLiteral fields.
 */
using System;

namespace App.Licensing
{
	internal sealed class SequenceExpression : Expression2
	{
		internal readonly IntLiteral Target;

		internal readonly IntLiteral Argument;

		internal readonly IntLiteral Receiver;

		internal readonly IntLiteral Index;

		internal readonly IntLiteral Value;

		internal readonly IntLiteral Trailer;

		public override IExpressionNode ToAsn1Object()
		{
			// The output order is Receiver, Index, Target, Argument, Value, Trailer, not the
			// declaration order, so moving the field declarations leaves the output unchanged.
			return new ExpressionNode(new Expression2[]
			{
				this.Receiver,
				this.Index,
				this.Target,
				this.Argument,
				this.Value,
				this.Trailer
			});
		}
	}
}
