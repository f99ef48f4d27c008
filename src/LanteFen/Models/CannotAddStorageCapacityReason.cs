/*
 * Combinable reasons as bits; for example, NotEnoughLevel | ItemRequirement is 5.
 */
namespace LanteFen.Models
{
	using System;

	[Flags]
	public enum CannotAddStorageCapacityReason
	{
		None = 0,
		NotEnoughLevel = 1,
		NotEnoughCoin = 2,
		ItemRequirement = 4,
		MaxRating = 8
	}
}
