/*
 * Carries a user structure id together with the id of its updated spot.
 */
using System;

namespace LanteFen.Models
{
    public class UserStructureSpotUpdatedEventArgs : EventArgs
    {
        public UserStructureSpotUpdatedEventArgs ()
        {
        }

        public int UserStructureId { get; set; }

        public int UserStructureSpotId { get; set; }
    }
}
