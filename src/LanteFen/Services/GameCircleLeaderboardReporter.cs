/*
 * Implements ILeaderboardReportable with a ReportScore that takes no action for any leaderboard id
 * or score.
 */
using UnityEngine;

namespace LanteFen.Services
{
	public class GameCircleLeaderboardReporter : ILeaderboardReportable
	{
		public GameCircleLeaderboardReporter()
		{
			
		}
		
		#region ILeaderboardReportable implementation
		
		public void ReportScore(string leaderBoardId, long score)
		{
		}
		
		#endregion
	}
}
