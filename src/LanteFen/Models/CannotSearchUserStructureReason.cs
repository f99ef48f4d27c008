/*
 * Combinable search blockers as bits; for example, NotEnoughEnergy | StorageFull is 5.
 */
namespace LanteFen.Models
{
	using System;

	[Flags]
	public enum CannotSearchUserStructureReason
	{
		None = 0,
		NotEnoughEnergy = 1,
		ResourceCoolDown = 2,
		StorageFull = 4,
		ProcessTypeNotNone = 8
	}
}
