namespace LanteFen.Models.DB
{
	/// <summary>
	/// Marks a structure type the player may move on the map.
	/// </summary>
	public interface IEditable
	{
	}
}
