/*
 * Lower-case process strings, from none through build, upgrade, search, remove, locked and event.
 */
namespace LanteFen.Models.DB
{
	public static class StructureProcess
	{
		public const string None = "none";
		public const string Build = "build";
		public const string Upgrade = "upgrade";
		public const string Search = "search";
		public const string Remove = "remove";
		public const string Locked = "locked";
		public const string Event = "event";
	}
}
