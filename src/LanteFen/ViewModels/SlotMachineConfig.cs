/*
 * Plain data holder for slot machine tuning: public fields only, no logic, and every value is zero
 * until assigned.
 */
using UnityEngine;

namespace LanteFen.ViewModels
{
	public class SlotMachineConfig
	{
		public int cellCount;
		public float TotalStep;

		public float RandomDistanceMin;
		public float RandomDistanceMax;

		public float SlotLeftMultipliter;
		public float SlotCenterMultipliter;
		public float SlotRightMultipliter;

		public int LoseRaceReward;
	}
}
