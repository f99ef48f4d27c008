/*
 * Exposes SearchEnergy and SearchXp as read-only ints.
 */
namespace LanteFen.Models.DB
{
	public interface ISearchable
	{
		int SearchEnergy { get; }

		int SearchXp { get; }
	}
}
