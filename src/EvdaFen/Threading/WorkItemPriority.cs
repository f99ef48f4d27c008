namespace EvdaFen.Threading
{
	/// <summary>
	/// Defines possible values for the priority of a work item.
	/// </summary>
	public enum WorkItemPriority
	{
		/// <summary>
		/// Lowest work item priority.
		/// </summary>
		Lowest,

		/// <summary>
		/// The members have no explicit values, so their order defines the numbers. Inserting a
		/// member shifts every later value.
		/// </summary>
		BelowNormal,

		/// <summary>
		/// Normal work item priority.
		/// </summary>
		Normal,

		AboveNormal,

		Highest
	}
}
