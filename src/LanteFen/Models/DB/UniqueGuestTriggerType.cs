/*
 * Unique guest trigger strings: appear or disappear.
 */
namespace LanteFen.Models.DB
{
	public static class UniqueGuestTriggerType
	{
		public const string Appear = "appear";
		public const string Disappear = "disappear";
	}
}
