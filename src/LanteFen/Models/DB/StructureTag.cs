namespace LanteFen.Models.DB
{
	/// <summary>
	/// String keys for where a structure may stand.
	/// </summary>
	public static class StructureTag
	{
		public const string Land = "land";
		public const string Water = "water";
		public const string Both = "both";
	}
}
