/*
 * Reports an achievement id together with a float progress value.
 */
namespace LanteFen.Services
{
	public interface IAchievementReportable
	{
		void ReportAchievement(string achievementId, float progress);
	}
}
