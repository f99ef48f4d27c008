namespace LanteFen.Models.DB
{
	/// <summary>
	/// Marks a structure type the player may remove from the map.
	/// </summary>
	public interface IRemovable
	{
	}
}
