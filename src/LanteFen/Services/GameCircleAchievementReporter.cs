/*
 * Implements IAchievementReportable with a ReportAchievement that does nothing with its arguments.
 */
namespace LanteFen.Services
{
	public class GameCircleAchievementReporter : IAchievementReportable
	{
		public GameCircleAchievementReporter()
		{
		}

		#region IAchievementReportable implementation

		public void ReportAchievement(string achievementId, float progress)
		{
		}

		#endregion
	}
}
