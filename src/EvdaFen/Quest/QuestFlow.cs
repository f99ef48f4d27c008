namespace EvdaFen.Quest
{
	/// <summary>
	/// A quest dialog still to be shown: its opening once started, its closing once finished.
	/// </summary>
	public class QuestFlow
	{
		public int QuestId {get; set;}
		public bool IsOpening {get; set;}
	}
}
