/*
 * Exposes a quest's coin, gem and xp rewards as ints.
 */
namespace LanteFen.Models.DB
{
	public interface ICustomQuest
	{
		int RewardCoin { get; }
		int RewardGem { get; }
		int RewardXp { get; }
	}
}
