/*
 * Bit flags for why a build or upgrade fails; for example, NotEnoughCoin | NotEnoughGem is 6.
 */
namespace LanteFen.Models
{
	using System;

	[Flags]
	public enum BuildUpgradeFailReason
	{
		None = 0,
		NotEnoughLevel = 1,
		NotEnoughCoin = 2,
		NotEnoughGem = 4,
		QuestRequirement = 8,
		ItemRequirement = 16,
		MaxBuildCount = 32,
		MaxRating = 64
	}
}
