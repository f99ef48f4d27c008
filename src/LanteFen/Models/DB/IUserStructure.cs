/*
 * A user's placed structure with change notification. Only PositionX, PositionZ and Rotation are
 * writable; everything else, including ProcessType and ProcessProgress, is read-only.
 */
using System.ComponentModel;

namespace LanteFen.Models.DB
{
	public interface IUserStructure : INotifyPropertyChanged
	{
		int StructureId { get; }

		int MapId { get; }

		int Rating { get; }

		float PositionX { get; set; }

		float PositionZ { get; set; }

		int Rotation { get; set; }

		bool IsConstructing { get; }

		string ProcessType { get; }

		float ProcessProgress { get; }

		float CurrentCollectCoin { get; }

		float CurrentCollectXp { get; }

		int RemainTimeToSearch { get; }

		bool CanSearch { get; }

		bool IsInvisible { get; }

		int UserStructureId { get; }
	}
}
