/*
 * Combinable tile-unlock blockers as bits; for example, NotEnoughCoin | NotAvailable is 34, and
 * None is 0.
 */
namespace LanteFen.Models
{
	using System;

	[Flags]
	public enum CannotUnlockTileReason
	{
		None = 0,
		NotEnoughLevel = 1,
		NotEnoughCoin = 2,
		NoAdjacentTileGroup = 4,
		QuestRequirement = 8,
		ItemRequirement = 16,
		NotAvailable = 32
	}
}
