/*
 * The three states of a tile group: not available, available, or owned.
 */
namespace LanteFen.MapEditor
{
	public enum TileGroupAvailability
	{
		NotAvailable,
		Available,
		Owned
	}
}
