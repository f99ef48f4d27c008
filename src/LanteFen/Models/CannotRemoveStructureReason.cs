/*
 * Combinable removal blockers as bits; for example, NotEnoughCoin | GuestInside is 10.
 */
namespace LanteFen.Models
{
	using System;

	[Flags]
	public enum CannotRemoveStructureReason
	{
		None = 0,
		NotValidType = 1,
		NotEnoughCoin = 2,
		NotEnoughEnergy = 4,
		GuestInside = 8
	}
}
