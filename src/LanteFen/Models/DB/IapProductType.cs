/*
 * Product type strings, all lower-case except Ad, whose value "Ad" differs from "ad" under ordinal
 * comparison.
 */
namespace LanteFen.Models.DB
{
	public static class IapProductType
	{
		public const string Coin = "coin";

		public const string Gem = "gem";

		public const string Pearl1 = "pearl1";

		public const string Pearl2 = "pearl2";

		public const string Pearl3 = "pearl3";

		public const string Ad = "Ad";
	}
}
