/*
 * Lower-case snake_case strings that name character actions. Because they are const strings,
 * callers compile their values in, so changing a value requires rebuilding those callers.
 */
namespace LanteFen.Models.DB
{
	public static class CharacterAction
	{
		public const string Idle = "idle";
		public const string Pending = "pending"; 
		public const string Searching = "searching";
		public const string Removing = "removing";
		public const string Serving = "serving";
		public const string Order = "order";
		public const string RequestInteract = "request_interact";
		public const string Interact = "interact";
		public const string Market = "market";
		public const string Leaving = "leaving";
		public const string PendingCollect = "pending_collect";
	}
}
