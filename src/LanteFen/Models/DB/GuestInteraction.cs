/*
 * Describes one row of guest_interaction. It holds an interaction's unlock level, display name,
 * icon, text, wait and interaction periods, coin and XP earnings, a rush value, and three category
 * drop chances. It also holds seven special-item slots, each a string paired with a float chance.
 * sqlite-net maps each property to its snake_case column, with GuestInteractionId as the
 * auto-incremented key. The IDataSetter methods split loading by value type: SetInt handles seven
 * int properties, SetFloat ten floats and SetString ten strings, and the other setters do nothing.
 * A slot's item name and its chance arrive through different setters, so a loader must call both
 * to fill one slot.
 */
using System;
using EvdaFen.Data;
using LanteFen.Models;
using SQLite;

namespace LanteFen.Models.DB
{
    [Table("guest_interaction")]
    public class GuestInteraction : IDataAccessObject, IDataSetter
    {
        [PrimaryKey, AutoIncrement, Column("guest_interaction_id")]
        public int GuestInteractionId { get; set; }

        [Column("unlock_level")]
        public int UnlockLevel { get; set; }

        /// <summary>
        /// This and the other string properties stay null until SetString or sqlite-net assigns
        /// them.
        /// </summary>
        [Column("interaction_name")]
        public string InteractionName { get; set; }

        [Column("icon_name")]
        public string IconName { get; set; }

        [Column("wait_period")]
        public int WaitPeriod { get; set; }

        [Column("interact_text")]
        public string InteractText { get; set; }

        [Column("interact_period")]
        public int InteractPeriod { get; set; }

        [Column("earn_coin")]
        public int EarnCoin { get; set; }

        [Column("earn_xp")]
        public int EarnXp { get; set; }

        [Column("interact_rush")]
        public int InteractRush { get; set; }

        /// <summary>
        /// These three category chances are separate floats. Nothing in this class ties them to the
        /// seven per-item chances below or requires them to add up to any total.
        /// </summary>
        [Column("interact_drop_special_chance")]
        public float InteractDropSpecialChance { get; set; }

        [Column("interact_drop_raw_chance")]
        public float InteractDropRawChance { get; set; }

        [Column("interact_drop_crafted_chance")]
        public float InteractDropCraftedChance { get; set; }

        /// <summary>
        /// Slot 1 of seven. The item name is a string set through SetString, and its chance is a
        /// float set through SetFloat. The numbered pairs up to 7 follow the same pattern, and a
        /// slot whose name is never set keeps null.
        /// </summary>
        [Column("interact_drop_special_item_1")]
        public string InteractDropSpecialItem1 { get; set; }

        [Column("interact_drop_special_item_1_chance")]
        public float InteractDropSpecialItem1Chance { get; set; }

        [Column("interact_drop_special_item_2")]
        public string InteractDropSpecialItem2 { get; set; }

        [Column("interact_drop_special_item_2_chance")]
        public float InteractDropSpecialItem2Chance { get; set; }

        [Column("interact_drop_special_item_3")]
        public string InteractDropSpecialItem3 { get; set; }

        [Column("interact_drop_special_item_3_chance")]
        public float InteractDropSpecialItem3Chance { get; set; }

        [Column("interact_drop_special_item_4")]
        public string InteractDropSpecialItem4 { get; set; }

        [Column("interact_drop_special_item_4_chance")]
        public float InteractDropSpecialItem4Chance { get; set; }

        [Column("interact_drop_special_item_5")]
        public string InteractDropSpecialItem5 { get; set; }

        [Column("interact_drop_special_item_5_chance")]
        public float InteractDropSpecialItem5Chance { get; set; }

        [Column("interact_drop_special_item_6")]
        public string InteractDropSpecialItem6 { get; set; }

        [Column("interact_drop_special_item_6_chance")]
        public float InteractDropSpecialItem6Chance { get; set; }

        [Column("interact_drop_special_item_7")]
        public string InteractDropSpecialItem7 { get; set; }

        [Column("interact_drop_special_item_7_chance")]
        public float InteractDropSpecialItem7Chance { get; set; }
        
        /// <summary>
        /// Keys are property names, so "EarnCoin" sets EarnCoin while the column name "earn_coin"
        /// matches nothing and is ignored. The float and string properties are absent from this
        /// switch, and a name such as "InteractDropRawChance" also does nothing here.
        /// </summary>
        public virtual void SetInt(string columnName, int value)
        {
            switch (columnName)
            {
                case "GuestInteractionId":
                    this.GuestInteractionId = value;
                    break;
                case "UnlockLevel":
                    this.UnlockLevel = value;
                    break;
                case "WaitPeriod":
                    this.WaitPeriod = value;
                    break;
                case "InteractPeriod":
                    this.InteractPeriod = value;
                    break;
                case "EarnCoin":
                    this.EarnCoin = value;
                    break;
                case "EarnXp":
                    this.EarnXp = value;
                    break;
                case "InteractRush":
                    this.InteractRush = value;
                    break;
            }
        }

        /// <summary>
        /// Takes the three category chances and the seven slot chances. A slot item name passed
        /// here, such as "InteractDropSpecialItem3", matches no case and is dropped, because item
        /// names go through SetString.
        /// </summary>
        public virtual void SetFloat(string columnName, float value)
        {
            switch (columnName)
            {
                case "InteractDropSpecialChance":
                    this.InteractDropSpecialChance = value;
                    break;
                case "InteractDropRawChance":
                    this.InteractDropRawChance = value;
                    break;
                case "InteractDropCraftedChance":
                    this.InteractDropCraftedChance = value;
                    break;
                case "InteractDropSpecialItem1Chance":
                    this.InteractDropSpecialItem1Chance = value;
                    break;
                case "InteractDropSpecialItem2Chance":
                    this.InteractDropSpecialItem2Chance = value;
                    break;
                case "InteractDropSpecialItem3Chance":
                    this.InteractDropSpecialItem3Chance = value;
                    break;
                case "InteractDropSpecialItem4Chance":
                    this.InteractDropSpecialItem4Chance = value;
                    break;
                case "InteractDropSpecialItem5Chance":
                    this.InteractDropSpecialItem5Chance = value;
                    break;
                case "InteractDropSpecialItem6Chance":
                    this.InteractDropSpecialItem6Chance = value;
                    break;
                case "InteractDropSpecialItem7Chance":
                    this.InteractDropSpecialItem7Chance = value;
                    break;
            }
        }

        /// <summary>
        /// This class has no double or bool properties, so these two setters discard their values.
        /// </summary>
        public virtual void SetDouble(string columnName, double value)
        {
            
        }

        public virtual void SetBool(string columnName, bool value)
        {
            
        }

        /// <summary>
        /// Receives the three display texts and the seven slot item names. The value is assigned as
        /// given, so passing null clears a previously set name.
        /// </summary>
        public virtual void SetString(string columnName, string value)
        {
            switch (columnName)
            {
                case "InteractionName":
                    this.InteractionName = value;
                    break;
                case "IconName":
                    this.IconName = value;
                    break;
                case "InteractText":
                    this.InteractText = value;
                    break;
                case "InteractDropSpecialItem1":
                    this.InteractDropSpecialItem1 = value;
                    break;
                case "InteractDropSpecialItem2":
                    this.InteractDropSpecialItem2 = value;
                    break;
                case "InteractDropSpecialItem3":
                    this.InteractDropSpecialItem3 = value;
                    break;
                case "InteractDropSpecialItem4":
                    this.InteractDropSpecialItem4 = value;
                    break;
                case "InteractDropSpecialItem5":
                    this.InteractDropSpecialItem5 = value;
                    break;
                case "InteractDropSpecialItem6":
                    this.InteractDropSpecialItem6 = value;
                    break;
                case "InteractDropSpecialItem7":
                    this.InteractDropSpecialItem7 = value;
                    break;
            }
        }

        /// <summary>
        /// The remaining setters cover value types that this class has no properties of, so each
        /// one accepts the call and ignores it.
        /// </summary>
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
    }
}
