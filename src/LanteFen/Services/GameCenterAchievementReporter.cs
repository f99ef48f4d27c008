namespace LanteFen.Services
{
	public class GameCenterAchievementReporter : IAchievementReportable
	{
		public GameCenterAchievementReporter()
		{
		}


		#region IAchievementReportable implementation

		public void ReportAchievement(string achievementId, float progress)
		{

#if UNITY_IOS
			int mPercentComplete = (int)(progress);
			// Report progress amongst others
			GameCenterBinding.reportAchievement(achievementId, mPercentComplete);
#endif
		}

		#endregion
	}
}
