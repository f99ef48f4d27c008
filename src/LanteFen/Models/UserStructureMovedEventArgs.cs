/*
 * Carries a moved user structure's id, its X and Z position, and its rotation.
 */
using System;

namespace LanteFen.Models
{
    public class UserStructureMovedEventArgs : EventArgs
    {
        public UserStructureMovedEventArgs ()
        {
        }

        public int UserStructureId { get; set; }

        public float PositionX { get; set; }

        public float PositionZ { get; set; }

        public int Rotation { get; set; }
    }
}
