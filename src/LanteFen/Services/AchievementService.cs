/*
 * Fans each achievement report out to every IAchievementReportable passed to the constructor, in
 * the order given. The constructor copies the sequence into its own list, so later changes to that
 * sequence have no effect.
 */
using System.Collections.Generic;

namespace LanteFen.Services
{
	public class AchievementService : IAchievementReportable
	{
		public AchievementService(IEnumerable<IAchievementReportable> achievementReportables)
		{
			AchievementReportables = new List<IAchievementReportable>(achievementReportables);
		}

		#region Properties

		private List<IAchievementReportable> AchievementReportables { get; set; }

		#endregion

		#region IAchievementReportable implementation

		public void ReportAchievement(string achievementId, float progress)
		{
			AchievementReportables.ForEach(x => x.ReportAchievement(achievementId, progress));
		}

		#endregion
	}
}
