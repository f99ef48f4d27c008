/*
 * Maps user_id, user_level and user_xp of the shared user_data table, so level and experience are
 * read and written together. Coin and gem columns are left to their own mapping classes. Each
 * setter ignores a value equal to the current one and stores any other.
 */
using EvdaFen.Data;
using SQLite;

namespace LanteFen.Models.DB
{
    [Table("user_data")]
    public class UserDataXp : IDataAccessObject
    {
        [AutoIncrement]
        [Column("user_id")]
        [PrimaryKey]
        public int UserId
        {
            get { return _UserId; }
            set
            {
                if (_UserId == value)
                    return;

                _UserId = value;
            }
        }
        private int _UserId;

        /// <summary>
        /// Level and xp are separate integer columns; this class does not derive one from the
        /// other.
        /// </summary>
        [Column("user_level")]
        public int UserLevel
        {
            get { return _UserLevel; }
            set
            {
                if (_UserLevel == value)
                    return;

                _UserLevel = value;
            }
        }
        private int _UserLevel;

        [Column("user_xp")]
        public int UserXp
        {
            get { return _UserXp; }
            set
            {
                if (_UserXp == value)
                    return;

                _UserXp = value;
            }
        }
        private int _UserXp;

    }
}
