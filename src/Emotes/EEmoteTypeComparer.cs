/*
 * Compares EEmoteType values with == and hashes each by its integer value.
 */
using System.Collections.Generic;
namespace Emotes
{
	public class EEmoteTypeComparer : IEqualityComparer<EEmoteType>
	{
		public bool Equals(EEmoteType x, EEmoteType y)
		{
			return x == y;
		}
		public int GetHashCode(EEmoteType obj)
		{
			return (int) obj;
		}
	}
}
