namespace LanteFen.Models.DB
{
	/// <summary>
	/// Structure ids whose owned structures give a boost while the player is away.
	/// </summary>
	public static class OfflineBoostType
	{
		// The structure that opens the boost panel (UniversityPanelViewModel) instead of a factory panel.
		public const int ReducedCraftingTime = 121;
	}
}
