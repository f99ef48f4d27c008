namespace LanteFen.Models.DB
{
	/// <summary>
	/// Marks a structure type that has higher ratings to upgrade to.
	/// </summary>
	public interface IUpgradable
	{
	}
}
