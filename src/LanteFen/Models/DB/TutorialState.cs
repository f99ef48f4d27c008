/*
 * Tutorial progress strings: locked, started or finished.
 */
namespace LanteFen.Models.DB
{
	public static class TutorialState
	{
		public const string Locked = "locked";
		public const string Started = "started";
		public const string Finished = "finished";
	}
}
