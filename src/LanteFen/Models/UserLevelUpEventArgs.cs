/*
 * Carries the user's new level and whether a gem bonus applies.
 */
using System;

namespace LanteFen.Models
{
    public class UserLevelUpEventArgs : EventArgs
    {
        public UserLevelUpEventArgs ()
        {
        }

        public int UserLevel { get; set; }

        public bool GemBonus { get; set; }
    }
}
