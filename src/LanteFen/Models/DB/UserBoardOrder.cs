/*
 * Holds one persisted order-board slot in user_board_order and reports changes to its properties
 * through PropertyChanged. Each property setter compares the new value with its backing field.
 * Only when they differ does it store the value and call RaisePropertyChanged with an expression
 * naming the property and the event. The typed Set methods route by property name into those same
 * setters, so filling a slot through them raises the same notifications as code that edits it.
 * UpdateLock gives callers one shared object per instance to lock on; it is not a column.
 */
namespace LanteFen.Models.DB
{
    using System;
    using System.ComponentModel;
    using EvdaFen.IO;

    /// <summary>
    /// One slot of the order board: up to four items with their quantities, the reward and the
    /// recharge and time limit countdowns.
    /// </summary>
    [global::SQLite.Table("user_board_order")]
    public class UserBoardOrder : global::EvdaFen.Data.IDataAccessObject, global::SQLite.IDataSetter, INotifyPropertyChanged
    {
        /// <summary>
        /// Null until something subscribes. It is never invoked directly in this class; every
        /// setter passes it to RaisePropertyChanged.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Leaves the ints and LastUpdateGameTime at 0, both flags false and UserBoardOrderName
        /// null. UpdateLock is the only member given an object at construction.
        /// </summary>
        public UserBoardOrder()
        {
        }

        /// <summary>
        /// Each case goes through the property setter, not the field, so a differing value is both
        /// stored and notified. Example: on a new instance, SetInt("Quantity2", 5) changes
        /// Quantity2 from 0 to 5 and raises one change. SetInt("Quantity2", 0) raises nothing
        /// because the field already holds 0. Names are property names, so "quantity_2" matches no
        /// case and is dropped.
        /// </summary>
        public virtual void SetInt(string columnName, int value)
        {
            switch (columnName)
            {
                case "Index":
                    Index = value;
                    break;
                case "CharacterId":
                    CharacterId = value;
                    break;
                case "Item1Id":
                    Item1Id = value;
                    break;
                case "Quantity1":
                    Quantity1 = value;
                    break;
                case "Item2Id":
                    Item2Id = value;
                    break;
                case "Quantity2":
                    Quantity2 = value;
                    break;
                case "Item3Id":
                    Item3Id = value;
                    break;
                case "Quantity3":
                    Quantity3 = value;
                    break;
                case "Item4Id":
                    Item4Id = value;
                    break;
                case "Quantity4":
                    Quantity4 = value;
                    break;
                case "EarnCoin":
                    EarnCoin = value;
                    break;
                case "EarnXp":
                    EarnXp = value;
                    break;
                case "RushGem":
                    RushGem = value;
                    break;
                case "RemainRechargeGameTime":
                    RemainRechargeGameTime = value;
                    break;
                case "TimeLimitRemainGameTime":
                    TimeLimitRemainGameTime = value;
                    break;
            }
        }

        /// <summary>
        /// LastUpdateGameTime is the only float column; the two countdowns are ints and arrive
        /// through SetInt.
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

        /// <summary>
        /// No double column exists, so the value is discarded, as in each empty typed setter that
        /// follows.
        /// </summary>
        public virtual void SetDouble(string columnName, double value)
        {
        }

        /// <summary>
        /// Handles the two flags. Any other name, including the column spellings, leaves the object
        /// unchanged.
        /// </summary>
        public virtual void SetBool(string columnName, bool value)
        {
            switch (columnName)
            {
                case "NonRejectable":
                    NonRejectable = value;
                    break;
                case "StartCountdown":
                    StartCountdown = value;
                    break;
            }
        }

        /// <summary>
        /// Null is accepted and stored. The setter's string comparison treats two nulls as equal,
        /// so assigning null over null raises no change.
        /// </summary>
        public virtual void SetString(string columnName, string value)
        {
            switch (columnName)
            {
                case "UserBoardOrderName":
                    UserBoardOrderName = value;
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
        /// One row per board slot, so the slot index is the key.
        /// </summary>
        [global::SQLite.PrimaryKey]
        [global::SQLite.Column("index")]
        public int Index
        {
            // Unlike the other keys in these tables, this one has no auto-increment, so the slot
            // number must be assigned before the row is inserted. Two objects with the same Index
            // map to the same row key.
            get { return _Index; }
            set
            {
                if (_Index == value)
                    return;

                _Index = value;
                // The field is written before notifying, so anything this call triggers already
                // reads the new value.
                this.RaisePropertyChanged(() => Index, PropertyChanged);
            }
        }
        private int _Index;

        [global::SQLite.Column("character_id")]
        public int CharacterId
        {
            get { return _CharacterId; }
            set
            {
                if (_CharacterId == value)
                    return;

                // Stored as a plain int; no relation to a user_character row or any other table is
                // declared here.
                _CharacterId = value;
                this.RaisePropertyChanged(() => CharacterId, PropertyChanged);
            }
        }
        private int _CharacterId;

        [global::SQLite.Column("user_board_order_name")]
        public string UserBoardOrderName
        {
            get { return _UserBoardOrderName; }
            set
            {
                // String == compares by content, so assigning an equal but distinct string
                // instance raises nothing.
                if (_UserBoardOrderName == value)
                    return;

                _UserBoardOrderName = value;
                this.RaisePropertyChanged(() => UserBoardOrderName, PropertyChanged);
            }
        }
        private string _UserBoardOrderName;

        /// <summary>
        /// Items and quantities are kept as four fixed pairs, Item1Id with Quantity1 through
        /// Item4Id with Quantity4. Each member is set and notified on its own, so changing one pair
        /// raises two separate events, in the order the caller assigns them.
        /// </summary>
        [global::SQLite.Column("item_1_id")]
        public int Item1Id
        {
            get { return _Item1Id; }
            set
            {
                if (_Item1Id == value)
                    return;

                _Item1Id = value;
                this.RaisePropertyChanged(() => Item1Id, PropertyChanged);
            }
        }
        private int _Item1Id;

        [global::SQLite.Column("quantity_1")]
        public int Quantity1
        {
            get { return _Quantity1; }
            set
            {
                if (_Quantity1 == value)
                    return;

                _Quantity1 = value;
                this.RaisePropertyChanged(() => Quantity1, PropertyChanged);
            }
        }
        private int _Quantity1;

        [global::SQLite.Column("item_2_id")]
        public int Item2Id
        {
            get { return _Item2Id; }
            set
            {
                if (_Item2Id == value)
                    return;

                _Item2Id = value;
                this.RaisePropertyChanged(() => Item2Id, PropertyChanged);
            }
        }
        private int _Item2Id;

        [global::SQLite.Column("quantity_2")]
        public int Quantity2
        {
            get { return _Quantity2; }
            set
            {
                if (_Quantity2 == value)
                    return;

                _Quantity2 = value;
                this.RaisePropertyChanged(() => Quantity2, PropertyChanged);
            }
        }
        private int _Quantity2;

        [global::SQLite.Column("item_3_id")]
        public int Item3Id
        {
            get { return _Item3Id; }
            set
            {
                if (_Item3Id == value)
                    return;

                _Item3Id = value;
                this.RaisePropertyChanged(() => Item3Id, PropertyChanged);
            }
        }
        private int _Item3Id;

        [global::SQLite.Column("quantity_3")]
        public int Quantity3
        {
            get { return _Quantity3; }
            set
            {
                if (_Quantity3 == value)
                    return;

                _Quantity3 = value;
                this.RaisePropertyChanged(() => Quantity3, PropertyChanged);
            }
        }
        private int _Quantity3;

        [global::SQLite.Column("item_4_id")]
        public int Item4Id
        {
            get { return _Item4Id; }
            set
            {
                if (_Item4Id == value)
                    return;

                _Item4Id = value;
                this.RaisePropertyChanged(() => Item4Id, PropertyChanged);
            }
        }
        private int _Item4Id;

        [global::SQLite.Column("quantity_4")]
        public int Quantity4
        {
            get { return _Quantity4; }
            set
            {
                if (_Quantity4 == value)
                    return;

                _Quantity4 = value;
                this.RaisePropertyChanged(() => Quantity4, PropertyChanged);
            }
        }
        private int _Quantity4;

        /// <summary>
        /// EarnCoin, EarnXp and RushGem are stored as given; the setters check no range, so zero or
        /// negative values are kept.
        /// </summary>
        [global::SQLite.Column("earn_coin")]
        public int EarnCoin
        {
            get { return _EarnCoin; }
            set
            {
                if (_EarnCoin == value)
                    return;

                _EarnCoin = value;
                this.RaisePropertyChanged(() => EarnCoin, PropertyChanged);
            }
        }
        private int _EarnCoin;

        [global::SQLite.Column("earn_xp")]
        public int EarnXp
        {
            get { return _EarnXp; }
            set
            {
                if (_EarnXp == value)
                    return;

                _EarnXp = value;
                this.RaisePropertyChanged(() => EarnXp, PropertyChanged);
            }
        }
        private int _EarnXp;

        [global::SQLite.Column("rush_gem")]
        public int RushGem
        {
            get { return _RushGem; }
            set
            {
                if (_RushGem == value)
                    return;

                _RushGem = value;
                this.RaisePropertyChanged(() => RushGem, PropertyChanged);
            }
        }
        private int _RushGem;

        [global::SQLite.Column("non_rejectable")]
        public bool NonRejectable
        {
            get { return _NonRejectable; }
            set
            {
                if (_NonRejectable == value)
                    return;

                _NonRejectable = value;
                this.RaisePropertyChanged(() => NonRejectable, PropertyChanged);
            }
        }
        private bool _NonRejectable;

        [global::SQLite.Column("start_countdown")]
        public bool StartCountdown
        {
            get { return _StartCountdown; }
            set
            {
                if (_StartCountdown == value)
                    return;

                _StartCountdown = value;
                this.RaisePropertyChanged(() => StartCountdown, PropertyChanged);
            }
        }
        private bool _StartCountdown;

        /// <summary>
        /// An int countdown, so a notification fires only when the whole value changes, for example
        /// from 12 to 11, however often it is written in between.
        /// </summary>
        [global::SQLite.Column("remain_recharge_game_time")]
        public int RemainRechargeGameTime
        {
            get { return _RemainRechargeGameTime; }
            set
            {
                if (_RemainRechargeGameTime == value)
                    return;

                _RemainRechargeGameTime = value;
                this.RaisePropertyChanged(() => RemainRechargeGameTime, PropertyChanged);
            }
        }
        private int _RemainRechargeGameTime;

        /// <summary>
        /// Kept separately from RemainRechargeGameTime, with its own field and notification;
        /// setting one never touches the other.
        /// </summary>
        [global::SQLite.Column("time_limit_remain_game_time")]
        public int TimeLimitRemainGameTime
        {
            get { return _TimeLimitRemainGameTime; }
            set
            {
                if (_TimeLimitRemainGameTime == value)
                    return;

                _TimeLimitRemainGameTime = value;
                this.RaisePropertyChanged(() => TimeLimitRemainGameTime, PropertyChanged);
            }
        }
        private int _TimeLimitRemainGameTime;

        [global::SQLite.Column("last_update_game_time")]
        public float LastUpdateGameTime
        {
            get { return _LastUpdateGameTime; }
            set
            {
                // Float equality is exact, so a write differing only in the last digits counts as
                // a change and notifies. NaN never equals itself, so writing NaN notifies on every
                // write.
                if (_LastUpdateGameTime == value)
                    return;

                _LastUpdateGameTime = value;
                this.RaisePropertyChanged(() => LastUpdateGameTime, PropertyChanged);
            }
        }
        private float _LastUpdateGameTime;

        /// <summary>
        /// Excluded from the table mapping by Ignore, so it is neither stored nor loaded. The
        /// object is created with the instance and is readonly, so every caller locking on it for
        /// this slot shares one monitor. The setters themselves take no lock.
        /// </summary>
        [global::SQLite.Ignore]
        public object UpdateLock
        {
            get { return _UpdateLock; }
        }
        private readonly object _UpdateLock = new object();
    }
}
