/*
 * Reports a long score to the leaderboard with the given id.
 */
namespace LanteFen.Services
{
	public interface ILeaderboardReportable
	{
		void ReportScore(string leaderBoardId, long score);
	}
}
