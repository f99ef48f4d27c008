/*
 * Maps only user_id and user_gem of user_data, so gem values can be loaded or saved without the
 * coin, level or xp columns that sibling classes map.
 */
using EvdaFen.Data;
using SQLite;

namespace LanteFen.Models.DB
{
    [Table("user_data")]
    public class UserDataGem : IDataAccessObject
    {
        [Column("user_id")]
        [PrimaryKey]
        [AutoIncrement]
        public int UserId
        {
            get { return _UserId; }
            // An equal value leaves the field untouched; there is no other side effect.
            set
            {
                if (_UserId == value)
                    return;

                _UserId = value;
            }
        }
        private int _UserId;

        [Column("user_gem")]
        public int UserGem
        {
            get { return _UserGem; }
            set
            {
                if (_UserGem == value)
                    return;

                _UserGem = value;
            }
        }
        private int _UserGem;

    }
}
