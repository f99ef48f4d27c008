/*
 * Builds one read-only ranking entry from a Hashtable whose values are expected to be strings. The
 * constructor copies each key that is present into a field, parsing the numeric ones. Keys that
 * are absent leave the field at its default. The properties only expose those fields.
 */
using System.Collections;

namespace EvdaFen.SelbeTia.LoopEvent
{
	/// <summary>
	/// ランキング情報
	/// </summary>
	public class RankingInfo
	{
        /// <summary>
        /// Strings start empty so an absent key reads as "", but a present key holding a non-string
        /// value becomes null through the as-cast.
        /// </summary>
        string		userId					= string.Empty;					// ユーザーID
        string		userName				= string.Empty;					// ユーザー名
        string		userProfilePicPath		= string.Empty;                 // プロフィール画像のパス
        string		picPath					= string.Empty;					// ゲーム内で使用している画像のパス
        /// <summary>
        /// Numeric fields stay 0 when their key is absent.
        /// </summary>
        int			rank;													// 順位
        int			rankScore;												// ランキングスコア
        int			win;													// 勝利数
        int			lost;													// 敗北数

        /// <summary>
        /// data must be non-null, since ContainsKey is called on it directly.
        /// </summary>
        public RankingInfo(Hashtable data)
        {
            if( data.ContainsKey( "user_id" ) )
            {
                this.userId = data[ "user_id" ] as string;
            }
            if( data.ContainsKey( "user_name" ) )
            {
                this.userName = data[ "user_name" ] as string;
            }
            if( data.ContainsKey( "user_profile_pic" ) )
            {
                this.userProfilePicPath = data[ "user_profile_pic" ] as string;
            }
            if( data.ContainsKey( "pic" ) )
            {
                this.picPath = data[ "pic" ] as string;
            }
            if( data.ContainsKey( "rank" ) )
            {
                // int.Parse throws if the value is not a string (the as-cast gives null) or is not
                // integer text; "12" gives 12.
                this.rank = int.Parse( data[ "rank" ] as string );
            }
            if( data.ContainsKey( "rank_score" ) )
            {
                this.rankScore = int.Parse( data[ "rank_score" ] as string );
            }
            if( data.ContainsKey( "win" ) )
            {
                this.win = int.Parse( data[ "win" ] as string );
            }
            if( data.ContainsKey( "lost" ) )
            {
                this.lost = int.Parse( data[ "lost" ] as string );
            }
        }
		
		#region プロパティ
        public string UserId
		{
			get
			{
                return userId;
			}
		}

        public string UserName
		{
			get
			{
                return userName;
			}
		}

        public string UserProfilePicPath
        {
            get 
            {
                return userProfilePicPath; 
            }
        }

        public string PicPath
		{
			get
			{
                return picPath;
			}
		}

		public int Rank
		{
			get
			{
                return rank;
			}
		}
		
		/// <summary>
		/// Widens the stored int to float, so 1500 is returned as 1500f.
		/// </summary>
		public float RankScore
		{
			get
			{
                return rankScore;
			}
		}
		
		public int Win
		{
			get
			{
                return win;
			}
		}
		
		public int Lost
		{
			get
			{
                return lost;
			}
		}
		#endregion
    }
}
