/*
 * Storage fullness strings: full, remain_1 or remain_2.
 */
namespace LanteFen.Models.DB
{
	public static class StorageFullType
	{
		public const string Full = "full";

		public const string Remain1 = "remain_1";

		public const string Remain2 = "remain_2";
	}
}
