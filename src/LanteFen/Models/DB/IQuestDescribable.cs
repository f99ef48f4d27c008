/*
 * A quest's title and character id, plus int face and body animations for its start and finish.
 */
namespace LanteFen.Models.DB
{
	public interface IQuestDescribable
	{
		string QuestTitle { get; }
		int QuestCharacterId { get; }
		int StartFaceAnimation { get; }
		int StartBodyAnimation { get; }
		int FinishFaceAnimation { get; }
		int FinishBodyAnimation { get; }
	}
}
