/*
 * A struct holding two lists; copying it shares the same List instances.
 */
using System.Collections.Generic;

namespace LanteFen.Models
{
	public struct SearchItemPackage
	{
		public List<int> ItemIdList;
		public List<int> QuantityList;
	}
}
