/*
 * Combinable craft-failure bits; for example, NoFreeSlotCanUnlock | NoFreeSlot is 12.
 */
namespace LanteFen.Models
{
	using System;

	[Flags]
	public enum CannotCraftItemReason
	{
		None = 0,
		NotEnoughLevel = 1,
		NotEnoughItem = 2,
		NoFreeSlotCanUnlock = 4,
		NoFreeSlot = 8
	}
}
