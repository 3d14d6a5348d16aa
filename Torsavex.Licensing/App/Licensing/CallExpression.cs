/*
 * Holds two required Identifier values and an optional third, and turns them into an
 * ExpressionNode over an ExpressionList that lists them in order: first, second, then third only
 * when it is set.
 */
using System;

namespace App.Licensing
{
	internal sealed class CallExpression : Expression2
	{
		private Identifier first;

		private Identifier second;

		private Identifier third;

		/// <summary>
		/// Passes null as the third value, which ToAsn1Object treats as absent, so it emits only
		/// two entries.
		/// </summary>
		public CallExpression(Identifier a, Identifier b) : this(a, b, null)
		{
		}

		public CallExpression(Identifier a, Identifier b, Identifier c)
		{
			if (a == null)
			{
				throw new ArgumentNullException(StringDecryptor.Decrypt(ResourceStrings.GetString(111562), 58285));
			}
			if (b == null)
			{
				throw new ArgumentNullException(StringDecryptor.Decrypt(ResourceStrings.GetString(111542), 62596));
			}
			this.first = a;
			this.second = b;
			this.third = c;
		}

		public override IExpressionNode ToAsn1Object()
		{
			ExpressionList list = new ExpressionList(new Expression2[]
			{
				this.first,
				this.second
			});
			if (this.third != null)
			{
				list.Add(new Expression2[]
				{
					this.third
				});
			}
			return new ExpressionNode(list);
		}
	}
}
