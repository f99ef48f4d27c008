namespace EvdaFen.Quest
{
	/// <summary>
	/// Declared in order of progress: started, then finished, then rewarded.
	/// </summary>
	public enum QuestState {
		started,	// 시작됨
		finished,	// 종료됨
		rewarded,	// 보상받음
	}
}
