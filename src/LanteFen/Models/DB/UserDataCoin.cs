/*
 * Maps only the user_id and user_coin columns of user_data, the same table UserDataGem and
 * UserDataXp map. Each class reads or writes just its own subset of columns.
 */
using EvdaFen.Data;
using SQLite;

namespace LanteFen.Models.DB
{
    [Table("user_data")]
    public class UserDataCoin : IDataAccessObject
    {
        [PrimaryKey]
        [Column("user_id")]
        [AutoIncrement]
        public int UserId
        {
            get { return _UserId; }
            // The setter returns early when the value is unchanged and otherwise only stores it.
            set
            {
                if (_UserId == value)
                    return;

                _UserId = value;
            }
        }
        private int _UserId;

        [Column("user_coin")]
        public int UserCoin
        {
            get { return _UserCoin; }
            set
            {
                if (_UserCoin == value)
                    return;
                _UserCoin = value;
            }
        }
        private int _UserCoin;

    }
}
