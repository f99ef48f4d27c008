/*
 * Read-only per-user quest state and flags, plus start and end game times as floats.
 */
namespace LanteFen.Models.DB
{
	public interface ICustomUserQuest
	{
		string State { get; }
		bool NewQuest { get; }
		bool IsProgressed { get; }
		bool TimeLimited { get; }
		float QuestStartGameTime { get; }
		float QuestEndGameTime { get; }
	}
}
