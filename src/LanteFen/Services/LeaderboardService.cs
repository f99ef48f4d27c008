/*
 * Forwards each score to every ILeaderboardReportable given to the constructor, and offers
 * shortcuts that post the user's XP, coins and gems to fixed leaderboard ids. The UserModel is
 * resolved from the Mvx container on first use and cached.
 */
using System.Collections.Generic;
using Cirrious.CrossCore;

using LanteFen.Models;

namespace LanteFen.Services
{
	public class LeaderboardService : ILeaderboardReportable
	{
		private UserModel _userModel;
		
		public LeaderboardService(IEnumerable<ILeaderboardReportable> leaderboardReportables)
		{
			LeaderboardReportables = new List<ILeaderboardReportable>(leaderboardReportables);
		}
		
		public UserModel UserModel
		{
			get
			{
				if(_userModel == null){
					_userModel =Mvx.Resolve<UserModel>();
				}
				return _userModel;
			}
		}

		#region Properties

		private List<ILeaderboardReportable> LeaderboardReportables { get; set; }

		#endregion

		#region ILeaderboardReportable implementation

		public void ReportScore(string leaderboardId, long score)
		{
			LeaderboardReportables.ForEach(x => x.ReportScore(leaderboardId, score));
		}
		
		public void ReportXp()
		{
			// UserData is read inside the lambda, once per reportable, so with an empty list the
			// UserModel is never resolved.
			LeaderboardReportables.ForEach(x => x.ReportScore("mgr_leaderboard_xp", UserModel.UserData.UserXp));
		}

		public void ReportCoins()
		{
			LeaderboardReportables.ForEach(x => x.ReportScore("mgr_leaderboard_coins", UserModel.UserData.UserCoin));
		}

		public void ReportGems()
		{
			LeaderboardReportables.ForEach(x => x.ReportScore("mgr_leaderboard_gems", UserModel.UserData.UserGem));
		}

		#endregion
	}
}
