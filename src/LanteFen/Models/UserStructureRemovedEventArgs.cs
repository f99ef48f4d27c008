/*
 * Carries the id of a removed user structure together with a search item package.
 */
using System;

namespace LanteFen.Models
{
    public class UserStructureRemovedEventArgs : EventArgs
    {
        public UserStructureRemovedEventArgs ()
        {
        }

        public int UserStructureId { get; set; }

        public SearchItemPackage SearchItemPackage { get; set; }

    }
}
