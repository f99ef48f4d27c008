using System;

namespace LanteFen.Models
{
    /// <summary>
    /// User structure unlocked event arguments.
    /// </summary>
    public class UserStructureUnlockedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the UserStructureUnlockedEventArgs class.
        /// </summary>
        public UserStructureUnlockedEventArgs ()
        {
        }

        /// <summary>
        /// Gets or sets the locked user structure identifier.
        /// </summary>
        /// <value>The locked user structure identifier.</value>
        public int LockedUserStructureId { get; set; }

        /// <summary>
        /// Gets or sets the user structure identifier.
        /// </summary>
        /// <value>The user structure identifier.</value>
        public int UserStructureId { get; set; }
    }
}
