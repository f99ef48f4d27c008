/*
 * The string states of a guest desire: none, present, served or rejected.
 */
namespace LanteFen.Models.DB
{
	public static class GuestDesireState
	{
		public const string None = "none";
		public const string Present = "present";
		public const string Served = "served";
		public const string Rejected = "rejected";
	}
}
