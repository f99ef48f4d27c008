namespace LanteFen.Models.DB
{
	/// <summary>
	/// Marks a structure type that builds up coins and XP for the player to collect.
	/// </summary>
	public interface ICollectable
	{
	}
}
