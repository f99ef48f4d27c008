using System;

namespace LanteFen.Models
{
    /// <summary>
    /// User tile group unlocked event arguments.
    /// </summary>
    public class UserTileGroupUnlockedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the UserTileGroupUnlockedEventArgs class.
        /// </summary>
        public UserTileGroupUnlockedEventArgs ()
        {
        }

        /// <summary>
        /// Gets or sets the tile group identifier.
        /// </summary>
        /// <value>The tile group identifier.</value>
        public int TileGroupId { get; set; }

        /// <summary>
        /// Gets or sets the adjacent tile group identifier list.
        /// </summary>
        /// <value>The adjacent tile group identifier list.</value>
        public int[] AdjacentTileGroupIdList { get; set; }
    }
}
