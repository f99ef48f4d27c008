// Stand-in for Prime31's Google Play Game Services plug-in: the data types its callbacks carry; sign-in is never available.
namespace Prime31
{
	public enum GPGToastPlacement
	{
		Top,
		Bottom,
		Center
	}

	public enum GPGLeaderboardTimeScope
	{
		Unknown = -1,
		Today = 1,
		ThisWeek = 2,
		AllTime = 3
	}

	public enum GPGSnapshotConflictPolicy
	{
		Manual = 1,
		LongestPlaytime = 2,
		LastKnownGood = 3,
		MostRecentlyModified = 4
	}

	public class GPGPlayerInfo
	{
	}

	public class GPGScore
	{
	}

	public class GPGEvent
	{
	}

	public class GPGQuest
	{
	}

	public class GPGQuestMilestone
	{
	}

	public class GPGSnapshotMetadata
	{
	}

	public class GPGSnapshot
	{
	}

	public class GPGAchievementMetadata
	{
	}

	public class GPGLeaderboardMetadata
	{
	}
}
