/*
 * Compares SyntheseLabel items by their Group value alone, so hashing and Distinct treat items
 * with the same Group as one.
 */
using System.Collections.Generic;

namespace Qualatra.Core.Entities.Extra
{
	public class SyntheseLabelEqualityComparer : IEqualityComparer<SyntheseLabel>
	{
		public bool Equals(SyntheseLabel x, SyntheseLabel y)
		{
			if (x != null && y != null)
			{
				return x.Group == y.Group;
			}

			// Null on either side, even both, counts as unequal.
			return false;
		}

		public int GetHashCode(SyntheseLabel obj)
		{
			// A null obj throws NullReferenceException here.
			return obj.Group.GetHashCode();
		}
	}
}
