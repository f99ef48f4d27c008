namespace LanteFen.Services
{
	public class GameCenterLeaderboardReporter : ILeaderboardReportable
	{
		public GameCenterLeaderboardReporter()
		{
		}
		
		#region ILeaderboardReportable implementation
		
		public void ReportScore(string leaderBoardId, long score)
		{
			
#if UNITY_IOS
			// Report score
			GameCenterBinding.reportScore(score, leaderBoardId);
#endif
			}
		
		#endregion
	}
}
