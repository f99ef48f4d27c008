/*
 * Deduction resource strings. The pearls use "pearl_1" style, unlike the "pearl1" of
 * IapProductType, so the two sets are not interchangeable.
 */
namespace LanteFen.Models.DB
{
	public static class ResourceDeductType
	{
		public const string Coin = "coin";

		public const string Gem = "gem";

		public const string Energy = "energy";

		public const string Pearl1 = "pearl_1";

		public const string Pearl2 = "pearl_2";

		public const string Pearl3 = "pearl_3";
	}
}
