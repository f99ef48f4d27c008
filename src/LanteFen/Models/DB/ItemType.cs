/*
 * Item category strings; NotInUse is written "notinuse" with no separator.
 */
namespace LanteFen.Models.DB
{
	public static class ItemType
	{
		public const string Raw = "raw";

		public const string Crafted = "crafted";

		public const string Expansion = "expansion";

		public const string Nonrecycle = "nonrecycle";

		public const string NotInUse = "notinuse";
	}
}
