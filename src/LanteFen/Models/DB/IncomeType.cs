/*
 * The three income kinds, coin, gem and xp, as lower-case strings.
 */
namespace LanteFen.Models.DB
{
	public static class IncomeType
	{
		public const string Coin = "coin";

		public const string Gem = "gem";

		public const string Xp = "xp";
	}
}
