/*
 * Three drop-chance zone strings: start, high and no.
 */
namespace LanteFen.Models.DB
{
	public static class DropChanceZone
	{
		public const string Start = "start";
		public const string High = "high";
		public const string No = "no";
	}
}
