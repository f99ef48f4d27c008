/*
 * Maps the collection state of a row in user_structure: current collect coin and xp amounts and
 * the game time at which that state was last updated. Only these columns and the generated key are
 * mapped, so other user_structure columns are never read or written through this class. Every
 * setter stores a new value and skips an equal one.
 */
using EvdaFen.Data;
using SQLite;

namespace LanteFen.Models.DB
{
    [Table("user_structure")]
    public class UserStructureCollect : IDataAccessObject
    {
        [AutoIncrement]
        [Column("user_structure_id")]
        [PrimaryKey]
        public int UserStructureId
        {
            get { return _UserStructureId; }
            set
            {
                if (_UserStructureId == value)
                    return;

                _UserStructureId = value;
            }
        }
        private int _UserStructureId;

        /// <summary>
        /// Stored as float, unlike the integer user_coin and user_xp columns, so fractional amounts
        /// are kept between updates.
        /// </summary>
        [Column("current_collect_coin")]
        public float CurrentCollectCoin
        {
            get { return _CurrentCollectCoin; }
            set
            {
                if (_CurrentCollectCoin == value)
                    return;

                _CurrentCollectCoin = value;
            }
        }
        private float _CurrentCollectCoin;

        [Column("current_collect_xp")]
        public float CurrentCollectXp
        {
            get { return _CurrentCollectXp; }
            set
            {
                if (_CurrentCollectXp == value)
                    return;

                _CurrentCollectXp = value;
            }
        }
        private float _CurrentCollectXp;

        /// <summary>
        /// A game-time value stored as a float, not a DateTime, next to the amounts it stamps.
        /// </summary>
        [Column("last_update_collect_game_time")]
        public float LastUpdateCollectGameTime
        {
            get { return _LastUpdateCollectGameTime; }
            set
            {
                if (_LastUpdateCollectGameTime == value)
                    return;

                _LastUpdateCollectGameTime = value;
            }
        }
        private float _LastUpdateCollectGameTime;
    }
}
