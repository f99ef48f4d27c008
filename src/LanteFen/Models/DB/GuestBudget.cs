/*
 * Stores one row of guest_budget. Each row is linked to a character through the indexed
 * CharacterId and holds coin, XP and gem budgets for houses, facilities, orders and tips, plus a
 * float chance for a tips gem. sqlite-net attributes map the properties to columns, with
 * GuestBudgetId as the auto-incremented key. A loader fills the object through the IDataSetter
 * methods by property name: SetInt covers the ten integer properties, SetFloat the single float,
 * and every other setter discards its value.
 */
using System;
using EvdaFen.Data;
using LanteFen.Models;
using SQLite;

namespace LanteFen.Models.DB
{
    [Table("guest_budget")]
    public class GuestBudget : IDataAccessObject, IDataSetter
    {
        [AutoIncrement, Column("guest_budget_id"), PrimaryKey]
        public int GuestBudgetId { get; set; }

        /// <summary>
        /// Indexed so that rows can be looked up by character. Nothing here marks it unique, so one
        /// character may have several budget rows.
        /// </summary>
        [Indexed, Column("character_id")]
        public int CharacterId { get; set; }

        [Column("budget_house_coin")]
        public int BudgetHouseCoin { get; set; }

        [Column("budget_house_xp")]
        public int BudgetHouseXp { get; set; }

        [Column("budget_facility_coin")]
        public int BudgetFacilityCoin { get; set; }

        [Column("budget_facility_xp")]
        public int BudgetFacilityXp { get; set; }

        [Column("budget_order_coin")]
        public int BudgetOrderCoin { get; set; }

        [Column("budget_tips_coin")]
        public int BudgetTipsCoin { get; set; }

        [Column("budget_tips_xp")]
        public int BudgetTipsXp { get; set; }

        [Column("budget_tips_gem")]
        public int BudgetTipsGem { get; set; }

        /// <summary>
        /// The only float column, so it can be set only through SetFloat and not alongside the
        /// integer budgets in SetInt.
        /// </summary>
        [Column("budget_tips_gem_chance")]
        public float BudgetTipsGemChance { get; set; }
        
        /// <summary>
        /// Names are compared as exact, case-sensitive property names. "budget_house_coin" or
        /// "budgethousecoin" matches no case, and the call has no effect.
        /// </summary>
        public virtual void SetInt(string columnName, int value)
        {
            switch (columnName)
            {
                case "GuestBudgetId":
                    this.GuestBudgetId = value;
                    break;
                case "CharacterId":
                    this.CharacterId = value;
                    break;
                case "BudgetHouseCoin":
                    this.BudgetHouseCoin = value;
                    break;
                case "BudgetHouseXp":
                    this.BudgetHouseXp = value;
                    break;
                case "BudgetFacilityCoin":
                    this.BudgetFacilityCoin = value;
                    break;
                case "BudgetFacilityXp":
                    this.BudgetFacilityXp = value;
                    break;
                case "BudgetOrderCoin":
                    this.BudgetOrderCoin = value;
                    break;
                case "BudgetTipsCoin":
                    this.BudgetTipsCoin = value;
                    break;
                case "BudgetTipsXp":
                    this.BudgetTipsXp = value;
                    break;
                case "BudgetTipsGem":
                    this.BudgetTipsGem = value;
                    break;
            }
        }

        /// <summary>
        /// Only "BudgetTipsGemChance" is accepted. Passing an integer budget name here, e.g.
        /// SetFloat("BudgetTipsGem", 2f), changes nothing.
        /// </summary>
        public virtual void SetFloat(string columnName, float value)
        {
            switch (columnName)
            {
                case "BudgetTipsGemChance":
                    this.BudgetTipsGemChance = value;
                    break;
            }
        }

        /// <summary>
        /// No double or other remaining value types exist on this class, so this setter and all the
        /// ones below are no-ops.
        /// </summary>
        public virtual void SetDouble(string columnName, double value)
        {
            
        }

        public virtual void SetBool(string columnName, bool value)
        {
            
        }

        public virtual void SetString(string columnName, string value)
        {
            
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
    }
}
