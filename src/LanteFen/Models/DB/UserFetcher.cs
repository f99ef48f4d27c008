/*
 * Maps a row of user_fetcher and raises PropertyChanged whenever a mapped property gets a
 * different value. A fetcher ties a structure to a state string, remaining and total action times,
 * a last-update game time, and coin and XP rewards. The typed setters route values by property
 * name through the notifying properties, so listeners can observe a row being loaded. ActionLock
 * is an unmapped per-instance object that callers can lock on.
 */
namespace LanteFen.Models.DB
{
    using System;
    using System.ComponentModel;
    using EvdaFen.IO;

    /// <summary>
    /// The order boat the player sends out for items, with its state and reward. Changes are
    /// reported through PropertyChanged.
    /// </summary>
    [global::SQLite.Table("user_fetcher")]
    public class UserFetcher : global::EvdaFen.Data.IDataAccessObject, global::SQLite.IDataSetter, INotifyPropertyChanged
    {
        /// <summary>
        /// Null until a listener subscribes. Each setter hands it to RaisePropertyChanged after
        /// storing the new value.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public UserFetcher()
        {
        }

        /// <summary>
        /// Six int columns arrive here, including both action times and both rewards. Names are
        /// property names, so "RewardCoin" matches and "reward_coin" is ignored.
        /// </summary>
        public virtual void SetInt(string columnName, int value)
        {
            switch (columnName)
            {
                case "UserFetcherId":
                    UserFetcherId = value;
                    break;
                case "StructureId":
                    StructureId = value;
                    break;
                case "RemainActionTime":
                    RemainActionTime = value;
                    break;
                case "TotalActionTime":
                    TotalActionTime = value;
                    break;
                case "RewardCoin":
                    RewardCoin = value;
                    break;
                case "RewardXp":
                    RewardXp = value;
                    break;
            }
        }

        /// <summary>
        /// LastUpdateGameTime is the only float column; the action times next to it are ints.
        /// </summary>
        public virtual void SetFloat(string columnName, float value)
        {
            switch (columnName)
            {
                case "LastUpdateGameTime":
                    LastUpdateGameTime = value;
                    break;
            }
        }

        public virtual void SetDouble(string columnName, double value)
        {
        }

        public virtual void SetBool(string columnName, bool value)
        {
        }

        /// <summary>
        /// State is the only string column. An equal string raises no event, while changing from
        /// null to any string does.
        /// </summary>
        public virtual void SetString(string columnName, string value)
        {
            switch (columnName)
            {
                case "State":
                    State = value;
                    break;
            }
        }

        public virtual void SetDateTime(string columnName, DateTime value)
        {
        }

        public virtual void SetByte(string columnName, byte value)
        {
        }

        public virtual void SetSByte(string columnName, sbyte value)
        {
        }

        public virtual void SetInt16(string columnName, short value)
        {
        }

        public virtual void SetUInt16(string columnName, ushort value)
        {
        }

        public virtual void SetUInt32(string columnName, uint value)
        {
        }

        public virtual void SetLong(string columnName, long value)
        {
        }

        public virtual void SetDecimal(string columnName, decimal value)
        {
        }

        public virtual void SetByteArray(string columnName, byte[] value)
        {
        }

        /// <summary>
        /// Generated by SQLite on insert through AutoIncrement. Fetcher slots refer back to a
        /// fetcher through their own UserFetcherId column.
        /// </summary>
        [global::SQLite.PrimaryKey]
        [global::SQLite.AutoIncrement]
        [global::SQLite.Column("user_fetcher_id")]
        public int UserFetcherId
        {
            get { return _UserFetcherId; }
            set
            {
                if (_UserFetcherId == value)
                    return;

                _UserFetcherId = value;
                this.RaisePropertyChanged(() => UserFetcherId, PropertyChanged);
            }
        }
        private int _UserFetcherId;

        /// <summary>
        /// Indexed so a fetcher can be found by its structure. The index is not unique, so nothing
        /// here stops two fetchers from sharing one structure.
        /// </summary>
        [global::SQLite.Column("structure_id")]
        [global::SQLite.Indexed]
        public int StructureId
        {
            get { return _StructureId; }
            set
            {
                if (_StructureId == value)
                    return;

                _StructureId = value;
                this.RaisePropertyChanged(() => StructureId, PropertyChanged);
            }
        }
        private int _StructureId;

        [global::SQLite.Column("state")]
        public string State
        {
            get { return _State; }
            set
            {
                if (_State == value)
                    return;

                _State = value;
                this.RaisePropertyChanged(() => State, PropertyChanged);
            }
        }
        private string _State;

        /// <summary>
        /// No relation between RemainActionTime and TotalActionTime is enforced. A remaining time
        /// larger than the total, or a negative one, is stored and reported like any other value.
        /// </summary>
        [global::SQLite.Column("remain_action_time")]
        public int RemainActionTime
        {
            get { return _RemainActionTime; }
            set
            {
                if (_RemainActionTime == value)
                    return;

                _RemainActionTime = value;
                this.RaisePropertyChanged(() => RemainActionTime, PropertyChanged);
            }
        }
        private int _RemainActionTime;

        [global::SQLite.Column("total_action_time")]
        public int TotalActionTime
        {
            get { return _TotalActionTime; }
            set
            {
                if (_TotalActionTime == value)
                    return;

                _TotalActionTime = value;
                this.RaisePropertyChanged(() => TotalActionTime, PropertyChanged);
            }
        }
        private int _TotalActionTime;

        /// <summary>
        /// Compared with ==, so writing the same float again is silent, while even a tiny
        /// difference counts as a change and raises the event.
        /// </summary>
        [global::SQLite.Column("last_update_game_time")]
        public float LastUpdateGameTime
        {
            get { return _LastUpdateGameTime; }
            set
            {
                if (_LastUpdateGameTime == value)
                    return;

                _LastUpdateGameTime = value;
                this.RaisePropertyChanged(() => LastUpdateGameTime, PropertyChanged);
            }
        }
        private float _LastUpdateGameTime;

        /// <summary>
        /// Rewards are stored as given; nothing here checks for zero or negative amounts.
        /// </summary>
        [global::SQLite.Column("reward_coin")]
        public int RewardCoin
        {
            get { return _RewardCoin; }
            set
            {
                if (_RewardCoin == value)
                    return;

                _RewardCoin = value;
                this.RaisePropertyChanged(() => RewardCoin, PropertyChanged);
            }
        }
        private int _RewardCoin;

        [global::SQLite.Column("reward_xp")]
        public int RewardXp
        {
            get { return _RewardXp; }
            set
            {
                if (_RewardXp == value)
                    return;

                _RewardXp = value;
                this.RaisePropertyChanged(() => RewardXp, PropertyChanged);
            }
        }
        private int _RewardXp;

        /// <summary>
        /// Unmapped, so it is neither stored nor loaded. The object is created once per instance
        /// and never replaced, so every caller locking this instance uses the same monitor, but
        /// another instance for the same row has its own.
        /// </summary>
        [global::SQLite.Ignore]
        public object ActionLock
        {
            get { return _ActionLock; }
        }
        private readonly object _ActionLock = new object();
    }
}
