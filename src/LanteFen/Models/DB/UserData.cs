/*
 * Holds the player's persisted state as one SQLite-mapped object. Each settable property stores a
 * new value and raises PropertyChanged only when that value differs from the current one. Values
 * reach the properties either directly or through the typed Set methods. Those methods take a name
 * and route int, float, bool, string and DateTime values to the matching property, so values set
 * through them also produce change notifications. Properties marked Ignore hold session-only
 * state, such as the boat countdown and the open-panel flags, and are left out of the table. Two
 * lock objects are exposed so other code can coordinate work on panel state and experience; this
 * class never locks on them itself.
 */
namespace LanteFen.Models.DB
{
    using System;
    using System.ComponentModel;
    using EvdaFen.IO;

    /// <summary>
    /// The player's single save row: currencies, level, game clock and the counters the model keeps
    /// between sessions. Changes are reported through PropertyChanged.
    /// </summary>
    [global::SQLite.Table("user_data")]
    public class UserData : global::EvdaFen.Data.IDataAccessObject, global::SQLite.IDataSetter, INotifyPropertyChanged
    {
        /// <summary>
        /// Raised by each property setter after its backing field has been updated, with the
        /// property passed as a lambda, so a handler that reads the property sees the new value.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Takes no arguments, so an instance can be created empty and filled afterwards, column by
        /// column, through the typed Set methods or the properties. Every field starts at its type
        /// default: 0, false, null or DateTime.MinValue.
        /// </summary>
        public UserData()
        {
        }

        /// <summary>
        /// Routes an int to its property by name. The names matched are the C# property names, such
        /// as "UserCoin", not the snake_case names in the Column attributes, so passing "user_coin"
        /// changes nothing. Any unknown name falls through the switch silently. Because assignment
        /// goes through the setters, an unchanged value raises no event. On a fresh instance,
        /// SetInt("UserCoin", 0) is silent while SetInt("UserCoin", 150) stores 150 and raises
        /// PropertyChanged for UserCoin.
        /// </summary>
        public virtual void SetInt(string columnName, int value)
        {
            switch (columnName)
            {
                // UserId is the primary key column, so a value routed here replaces the id this
                // object is identified by.
                case "UserId":
                    UserId = value;
                    break;
                case "UserCoin":
                    UserCoin = value;
                    break;
                case "UserGem":
                    UserGem = value;
                    break;
                case "UserXp":
                    UserXp = value;
                    break;
                case "UserLevel":
                    UserLevel = value;
                    break;
                case "UserEnergy":
                    UserEnergy = value;
                    break;
                case "StorageCount":
                    StorageCount = value;
                    break;
                case "CoinActionSequence":
                    CoinActionSequence = value;
                    break;
                case "GemActionSequence":
                    GemActionSequence = value;
                    break;
                case "CoinPurchaseSequence":
                    CoinPurchaseSequence = value;
                    break;
                case "GemPurchaseSequence":
                    GemPurchaseSequence = value;
                    break;
                case "GuestDropSequenceCount":
                    GuestDropSequenceCount = value;
                    break;
                case "ResourceDropSequenceCount":
                    ResourceDropSequenceCount = value;
                    break;
                case "ObstacleDropSequenceCount":
                    ObstacleDropSequenceCount = value;
                    break;
                case "GuestInteractionCountdown":
                    GuestInteractionCountdown = value;
                    break;
                // The day number is kept apart from LastDailyBonusTakenTime, which arrives through
                // SetDateTime. Nothing in this class keeps the two in step.
                case "LastDailyBonusTakenDay":
                    LastDailyBonusTakenDay = value;
                    break;
                case "MarketDesireCountdown":
                    MarketDesireCountdown = value;
                    break;
                case "MarketHotItemId":
                    MarketHotItemId = value;
                    break;
            }
        }

        /// <summary>
        /// Routes float values for the game-clock fields, the market update time and the two slot
        /// distances. As with SetInt, names are matched against property names, and unmatched names
        /// are ignored.
        /// </summary>
        public virtual void SetFloat(string columnName, float value)
        {
            switch (columnName)
            {
                case "GameTime":
                    GameTime = value;
                    break;
                case "GuestLastSpawnGameTime":
                    GuestLastSpawnGameTime = value;
                    break;
                case "BoatLastSpawnGameTime":
                    BoatLastSpawnGameTime = value;
                    break;
                case "BoatBeginPlayTime":
                    BoatBeginPlayTime = value;
                    break;
                case "MarketHotItemLastUpdateTime":
                    MarketHotItemLastUpdateTime = value;
                    break;
                case "SlotSelfBoatDistance":
                    SlotSelfBoatDistance = value;
                    break;
                case "SlotEnemyBoatDistance":
                    SlotEnemyBoatDistance = value;
                    break;
            }
        }

        /// <summary>
        /// No property in this class is a double, so there is nothing to route and every call
        /// leaves the object unchanged.
        /// </summary>
        public virtual void SetDouble(string columnName, double value)
        {
        }

        /// <summary>
        /// Only the three stored flags can be reached by name. The session-only flags such as
        /// IsEditMode are not in this switch, so they change only through their properties.
        /// </summary>
        public virtual void SetBool(string columnName, bool value)
        {
            switch (columnName)
            {
                case "Inited":
                    Inited = value;
                    break;
                case "BoatNotComing":
                    BoatNotComing = value;
                    break;
                case "HasAskedForReview":
                    HasAskedForReview = value;
                    break;
            }
        }

        /// <summary>
        /// LaunchVersion is the only string property reachable by name. See its setter for how null
        /// and repeated values are treated.
        /// </summary>
        public virtual void SetString(string columnName, string value)
        {
            switch (columnName)
            {
                case "LaunchVersion":
                    LaunchVersion = value;
                    break;
            }
        }

        /// <summary>
        /// DateTime == compares ticks only, so a value that differs only in Kind (local versus UTC)
        /// counts as unchanged. Such a value returns before storing, and the stored Kind stays as
        /// it was, with no event raised.
        /// </summary>
        public virtual void SetDateTime(string columnName, DateTime value)
        {
            switch (columnName)
            {
                case "LaunchTime":
                    LaunchTime = value;
                    break;
                case "SignOutTime":
                    SignOutTime = value;
                    break;
                case "LastDailyBonusTakenTime":
                    LastDailyBonusTakenTime = value;
                    break;
            }
        }

        /// <summary>
        /// This setter and the ones after it, through SetByteArray, have empty bodies: no property
        /// here uses those types, so any value passed is discarded.
        /// </summary>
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

        /// <summary>
        /// RemainTimeToBoatArrive is the only long property, and it is marked Ignore, so there is
        /// no long column for this setter to route.
        /// </summary>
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
        /// With PrimaryKey and AutoIncrement, SQLite picks the id when the row is inserted. Until a
        /// value is assigned, the id stays at the int default 0.
        /// </summary>
        [global::SQLite.PrimaryKey]
        [global::SQLite.AutoIncrement]
        [global::SQLite.Column("user_id")]
        public int UserId
        {
            get { return _UserId; }
            set
            {
                // The guard keeps repeated writes of the same value from notifying listeners.
                // Every setter in this class follows the same order: compare, store, then raise.
                // Writing 0 to a fresh instance therefore raises nothing, because 0 is already the
                // field default.
                if (_UserId == value)
                    return;

                _UserId = value;
                this.RaisePropertyChanged(() => UserId, PropertyChanged);
            }
        }
        private int _UserId;

        [global::SQLite.Column("user_coin")]
        public int UserCoin
        {
            get { return _UserCoin; }
            set
            {
                if (_UserCoin == value)
                    return;

                _UserCoin = value;
                this.RaisePropertyChanged(() => UserCoin, PropertyChanged);
            }
        }
        private int _UserCoin;

        [global::SQLite.Column("user_gem")]
        public int UserGem
        {
            get { return _UserGem; }
            set
            {
                if (_UserGem == value)
                    return;

                _UserGem = value;
                this.RaisePropertyChanged(() => UserGem, PropertyChanged);
            }
        }
        private int _UserGem;

        [global::SQLite.Column("user_xp")]
        public int UserXp
        {
            get { return _UserXp; }
            set
            {
                // The setter takes no lock. XpLock at the end of the class is only an exposed
                // object, and any locking around changes to experience is left to callers.
                if (_UserXp == value)
                    return;

                _UserXp = value;
                this.RaisePropertyChanged(() => UserXp, PropertyChanged);
            }
        }
        private int _UserXp;

        [global::SQLite.Column("user_level")]
        public int UserLevel
        {
            get { return _UserLevel; }
            set
            {
                if (_UserLevel == value)
                    return;

                _UserLevel = value;
                this.RaisePropertyChanged(() => UserLevel, PropertyChanged);
            }
        }
        private int _UserLevel;

        [global::SQLite.Column("user_energy")]
        public int UserEnergy
        {
            get { return _UserEnergy; }
            set
            {
                if (_UserEnergy == value)
                    return;

                _UserEnergy = value;
                this.RaisePropertyChanged(() => UserEnergy, PropertyChanged);
            }
        }
        private int _UserEnergy;

        [global::SQLite.Column("storage_count")]
        public int StorageCount
        {
            get { return _StorageCount; }
            set
            {
                if (_StorageCount == value)
                    return;

                _StorageCount = value;
                this.RaisePropertyChanged(() => StorageCount, PropertyChanged);
            }
        }
        private int _StorageCount;

        /// <summary>
        /// False until the first launch has granted the level 1 reward.
        /// </summary>
        [global::SQLite.Column("inited")]
        public bool Inited
        {
            get { return _Inited; }
            set
            {
                if (_Inited == value)
                    return;

                _Inited = value;
                this.RaisePropertyChanged(() => Inited, PropertyChanged);
            }
        }
        private bool _Inited;

        [global::SQLite.Column("launch_time")]
        public DateTime LaunchTime
        {
            get { return _LaunchTime; }
            set
            {
                if (_LaunchTime == value)
                    return;

                _LaunchTime = value;
                this.RaisePropertyChanged(() => LaunchTime, PropertyChanged);
            }
        }
        private DateTime _LaunchTime;

        [global::SQLite.Column("sign_out_time")]
        public DateTime SignOutTime
        {
            get { return _SignOutTime; }
            set
            {
                if (_SignOutTime == value)
                    return;

                _SignOutTime = value;
                this.RaisePropertyChanged(() => SignOutTime, PropertyChanged);
            }
        }
        private DateTime _SignOutTime;

        [global::SQLite.Column("launch_version")]
        public string LaunchVersion
        {
            get { return _LaunchVersion; }
            set
            {
                // String == compares by value, ordinally. Assigning null over null is silent,
                // while assigning null over any non-null string stores it and raises an event.
                if (_LaunchVersion == value)
                    return;

                _LaunchVersion = value;
                this.RaisePropertyChanged(() => LaunchVersion, PropertyChanged);
            }
        }
        private string _LaunchVersion;

        [global::SQLite.Column("game_time")]
        public float GameTime
        {
            get { return _GameTime; }
            set
            {
                // Float equality has two edges. NaN never equals itself, so assigning NaN raises
                // an event on every assignment, even when NaN is already stored. Large values lose
                // precision: 16777216f + 1f rounds back to 16777216f, so adding 1 at that size
                // leaves the clock unchanged and the guard raises nothing.
                if (_GameTime == value)
                    return;

                _GameTime = value;
                this.RaisePropertyChanged(() => GameTime, PropertyChanged);
            }
        }
        private float _GameTime;

        [global::SQLite.Column("guest_last_spawn_game_time")]
        public float GuestLastSpawnGameTime
        {
            get { return _GuestLastSpawnGameTime; }
            set
            {
                if (_GuestLastSpawnGameTime == value)
                    return;

                _GuestLastSpawnGameTime = value;
                this.RaisePropertyChanged(() => GuestLastSpawnGameTime, PropertyChanged);
            }
        }
        private float _GuestLastSpawnGameTime;

        [global::SQLite.Column("boat_last_spawn_game_time")]
        public float BoatLastSpawnGameTime
        {
            get { return _BoatLastSpawnGameTime; }
            set
            {
                // Like GuestLastSpawnGameTime, this is a float on the same scale as GameTime, not
                // a DateTime. Comparing it with GameTime is left to the code that reads it.
                if (_BoatLastSpawnGameTime == value)
                    return;

                _BoatLastSpawnGameTime = value;
                this.RaisePropertyChanged(() => BoatLastSpawnGameTime, PropertyChanged);
            }
        }
        private float _BoatLastSpawnGameTime;

        [global::SQLite.Column("boat_begin_play_time")]
        public float BoatBeginPlayTime
        {
            get { return _BoatBeginPlayTime; }
            set
            {
                if (_BoatBeginPlayTime == value)
                    return;

                _BoatBeginPlayTime = value;
                this.RaisePropertyChanged(() => BoatBeginPlayTime, PropertyChanged);
            }
        }
        private float _BoatBeginPlayTime;

        [global::SQLite.Column("boat_not_coming")]
        public bool BoatNotComing
        {
            get { return _BoatNotComing; }
            set
            {
                if (_BoatNotComing == value)
                    return;

                _BoatNotComing = value;
                this.RaisePropertyChanged(() => BoatNotComing, PropertyChanged);
            }
        }
        private bool _BoatNotComing;

        [global::SQLite.Column("coin_action_sequence")]
        public int CoinActionSequence
        {
            get { return _CoinActionSequence; }
            set
            {
                // No bounds are applied here. Negative values and any other int are stored and
                // reported like any other value.
                if (_CoinActionSequence == value)
                    return;

                _CoinActionSequence = value;
                this.RaisePropertyChanged(() => CoinActionSequence, PropertyChanged);
            }
        }
        private int _CoinActionSequence;

        [global::SQLite.Column("gem_action_sequence")]
        public int GemActionSequence
        {
            get { return _GemActionSequence; }
            set
            {
                if (_GemActionSequence == value)
                    return;

                _GemActionSequence = value;
                this.RaisePropertyChanged(() => GemActionSequence, PropertyChanged);
            }
        }
        private int _GemActionSequence;

        [global::SQLite.Column("coin_purchase_sequence")]
        public int CoinPurchaseSequence
        {
            get { return _CoinPurchaseSequence; }
            set
            {
                if (_CoinPurchaseSequence == value)
                    return;

                _CoinPurchaseSequence = value;
                this.RaisePropertyChanged(() => CoinPurchaseSequence, PropertyChanged);
            }
        }
        private int _CoinPurchaseSequence;

        [global::SQLite.Column("gem_purchase_sequence")]
        public int GemPurchaseSequence
        {
            get { return _GemPurchaseSequence; }
            set
            {
                if (_GemPurchaseSequence == value)
                    return;

                _GemPurchaseSequence = value;
                this.RaisePropertyChanged(() => GemPurchaseSequence, PropertyChanged);
            }
        }
        private int _GemPurchaseSequence;

        [global::SQLite.Column("guest_drop_sequence_count")]
        public int GuestDropSequenceCount
        {
            get { return _GuestDropSequenceCount; }
            set
            {
                if (_GuestDropSequenceCount == value)
                    return;

                _GuestDropSequenceCount = value;
                this.RaisePropertyChanged(() => GuestDropSequenceCount, PropertyChanged);
            }
        }
        private int _GuestDropSequenceCount;

        [global::SQLite.Column("resource_drop_sequence_count")]
        public int ResourceDropSequenceCount
        {
            get { return _ResourceDropSequenceCount; }
            set
            {
                if (_ResourceDropSequenceCount == value)
                    return;

                _ResourceDropSequenceCount = value;
                this.RaisePropertyChanged(() => ResourceDropSequenceCount, PropertyChanged);
            }
        }
        private int _ResourceDropSequenceCount;

        [global::SQLite.Column("obstacle_drop_sequence_count")]
        public int ObstacleDropSequenceCount
        {
            get { return _ObstacleDropSequenceCount; }
            set
            {
                if (_ObstacleDropSequenceCount == value)
                    return;

                _ObstacleDropSequenceCount = value;
                this.RaisePropertyChanged(() => ObstacleDropSequenceCount, PropertyChanged);
            }
        }
        private int _ObstacleDropSequenceCount;

        [global::SQLite.Column("guest_interaction_countdown")]
        public int GuestInteractionCountdown
        {
            get { return _GuestInteractionCountdown; }
            set
            {
                // The property only stores what it is given. Nothing in this class counts it down
                // or stops it at zero.
                if (_GuestInteractionCountdown == value)
                    return;

                _GuestInteractionCountdown = value;
                this.RaisePropertyChanged(() => GuestInteractionCountdown, PropertyChanged);
            }
        }
        private int _GuestInteractionCountdown;

        [global::SQLite.Column("has_asked_for_review")]
        public bool HasAskedForReview
        {
            get { return _HasAskedForReview; }
            set
            {
                if (_HasAskedForReview == value)
                    return;

                _HasAskedForReview = value;
                this.RaisePropertyChanged(() => HasAskedForReview, PropertyChanged);
            }
        }
        private bool _HasAskedForReview;

        [global::SQLite.Column("last_daily_bonus_taken_day")]
        public int LastDailyBonusTakenDay
        {
            get { return _LastDailyBonusTakenDay; }
            set
            {
                if (_LastDailyBonusTakenDay == value)
                    return;

                _LastDailyBonusTakenDay = value;
                this.RaisePropertyChanged(() => LastDailyBonusTakenDay, PropertyChanged);
            }
        }
        private int _LastDailyBonusTakenDay;

        [global::SQLite.Column("last_daily_bonus_taken_time")]
        public DateTime LastDailyBonusTakenTime
        {
            get { return _LastDailyBonusTakenTime; }
            set
            {
                if (_LastDailyBonusTakenTime == value)
                    return;

                _LastDailyBonusTakenTime = value;
                this.RaisePropertyChanged(() => LastDailyBonusTakenTime, PropertyChanged);
            }
        }
        private DateTime _LastDailyBonusTakenTime;

        [global::SQLite.Column("market_desire_countdown")]
        public int MarketDesireCountdown
        {
            get { return _MarketDesireCountdown; }
            set
            {
                if (_MarketDesireCountdown == value)
                    return;

                _MarketDesireCountdown = value;
                this.RaisePropertyChanged(() => MarketDesireCountdown, PropertyChanged);
            }
        }
        private int _MarketDesireCountdown;

        [global::SQLite.Column("market_hot_item_id")]
        public int MarketHotItemId
        {
            get { return _MarketHotItemId; }
            set
            {
                // Before any value is assigned, this reads 0, the int default, the same as after
                // an explicit assignment of 0. The setter does not tell the two apart.
                if (_MarketHotItemId == value)
                    return;

                _MarketHotItemId = value;
                this.RaisePropertyChanged(() => MarketHotItemId, PropertyChanged);
            }
        }
        private int _MarketHotItemId;

        [global::SQLite.Column("market_hot_item_last_update_time")]
        public float MarketHotItemLastUpdateTime
        {
            get { return _MarketHotItemLastUpdateTime; }
            set
            {
                // This update time is a float on the same footing as GameTime, unlike the DateTime
                // columns, so the NaN and precision notes on GameTime apply here too.
                if (_MarketHotItemLastUpdateTime == value)
                    return;

                _MarketHotItemLastUpdateTime = value;
                this.RaisePropertyChanged(() => MarketHotItemLastUpdateTime, PropertyChanged);
            }
        }
        private float _MarketHotItemLastUpdateTime;

        [global::SQLite.Column("slot_self_boat_distance")]
        public float SlotSelfBoatDistance
        {
            get { return _SlotSelfBoatDistance; }
            set
            {
                if (_SlotSelfBoatDistance == value)
                    return;

                _SlotSelfBoatDistance = value;
                this.RaisePropertyChanged(() => SlotSelfBoatDistance, PropertyChanged);
            }
        }
        private float _SlotSelfBoatDistance;

        [global::SQLite.Column("slot_enemy_boat_distance")]
        public float SlotEnemyBoatDistance
        {
            get { return _SlotEnemyBoatDistance; }
            set
            {
                if (_SlotEnemyBoatDistance == value)
                    return;

                _SlotEnemyBoatDistance = value;
                this.RaisePropertyChanged(() => SlotEnemyBoatDistance, PropertyChanged);
            }
        }
        private float _SlotEnemyBoatDistance;

        /// <summary>
        /// Recomputed from the boat spawn times while the game runs, so it is not stored.
        /// </summary>
        [global::SQLite.Ignore]
        public long RemainTimeToBoatArrive
        {
            get { return _RemainTimeToBoatArrive; }
            set
            {
                // Because the property is marked Ignore, it is never loaded from the table. It
                // starts at 0 in each new instance and changes only through this setter.
                if (_RemainTimeToBoatArrive == value)
                    return;

                _RemainTimeToBoatArrive = value;
                this.RaisePropertyChanged(() => RemainTimeToBoatArrive, PropertyChanged);
            }
        }
        private long _RemainTimeToBoatArrive;

        /// <summary>
        /// The flags below describe the open screens of this session and are not stored.
        /// </summary>
        [global::SQLite.Ignore]
        public bool IsEditMode
        {
            get { return _IsEditMode; }
            set
            {
                // Like the other Ignore-marked flags, this one starts false in every new instance,
                // whatever the saved row holds.
                if (_IsEditMode == value)
                    return;

                _IsEditMode = value;
                this.RaisePropertyChanged(() => IsEditMode, PropertyChanged);
            }
        }
        private bool _IsEditMode;

        [global::SQLite.Ignore]
        public bool IsFactoryPanelOpened
        {
            get { return _IsFactoryPanelOpened; }
            set
            {
                if (_IsFactoryPanelOpened == value)
                    return;

                _IsFactoryPanelOpened = value;
                this.RaisePropertyChanged(() => IsFactoryPanelOpened, PropertyChanged);
            }
        }
        private bool _IsFactoryPanelOpened;

        [global::SQLite.Ignore]
        public bool IsMapCutsceneStarted
        {
            get { return _IsMapCutsceneStarted; }
            set
            {
                if (_IsMapCutsceneStarted == value)
                    return;

                _IsMapCutsceneStarted = value;
                this.RaisePropertyChanged(() => IsMapCutsceneStarted, PropertyChanged);
            }
        }
        private bool _IsMapCutsceneStarted;

        [global::SQLite.Ignore]
        public bool IsPanelHideMainMenu
        {
            get { return _IsPanelHideMainMenu; }
            set
            {
                if (_IsPanelHideMainMenu == value)
                    return;

                _IsPanelHideMainMenu = value;
                this.RaisePropertyChanged(() => IsPanelHideMainMenu, PropertyChanged);
            }
        }
        private bool _IsPanelHideMainMenu;

        [global::SQLite.Ignore]
        public bool IsUIPanelOpened
        {
            get { return _IsUIPanelOpened; }
            set
            {
                // The setter takes no lock of its own. UIPanelOpenedLock below is exposed next to
                // this flag, and whether changes are made under it is up to callers.
                if (_IsUIPanelOpened == value)
                    return;

                _IsUIPanelOpened = value;
                this.RaisePropertyChanged(() => IsUIPanelOpened, PropertyChanged);
            }
        }
        private bool _IsUIPanelOpened;

        [global::SQLite.Ignore]
        public bool BuyPanelOpened
        {
            get { return _BuyPanelOpened; }
            set
            {
                if (_BuyPanelOpened == value)
                    return;

                _BuyPanelOpened = value;
                this.RaisePropertyChanged(() => BuyPanelOpened, PropertyChanged);
            }
        }
        private bool _BuyPanelOpened;

        [global::SQLite.Ignore]
        public bool ShowXPDisplay
        {
            get { return _ShowXPDisplay; }
            set
            {
                // This flag and ShowCurrencyDisplay raise their own events independently. Setting
                // one never changes the other.
                if (_ShowXPDisplay == value)
                    return;

                _ShowXPDisplay = value;
                this.RaisePropertyChanged(() => ShowXPDisplay, PropertyChanged);
            }
        }
        private bool _ShowXPDisplay;

        [global::SQLite.Ignore]
        public bool ShowCurrencyDisplay
        {
            get { return _ShowCurrencyDisplay; }
            set
            {
                if (_ShowCurrencyDisplay == value)
                    return;

                _ShowCurrencyDisplay = value;
                this.RaisePropertyChanged(() => ShowCurrencyDisplay, PropertyChanged);
            }
        }
        private bool _ShowCurrencyDisplay;

        /// <summary>
        /// The property has a getter only, and the object is created once per instance. Every
        /// caller locking on it for the same UserData therefore shares one monitor. Ignore keeps it
        /// out of the table.
        /// </summary>
        [global::SQLite.Ignore]
        public object UIPanelOpenedLock
        {
            get { return _UIPanelOpenedLock; }
        }
        /// <summary>
        /// Readonly means the object cannot be replaced after construction, so a caller holding the
        /// monitor and a later caller always lock the same object.
        /// </summary>
        private readonly object _UIPanelOpenedLock = new object();

        [global::SQLite.Ignore]
        public object XpLock
        {
            get { return _XpLock; }
        }
        /// <summary>
        /// This object is separate from UIPanelOpenedLock, so callers that lock one do not block
        /// callers that lock the other.
        /// </summary>
        private readonly object _XpLock = new object();
    }
}
