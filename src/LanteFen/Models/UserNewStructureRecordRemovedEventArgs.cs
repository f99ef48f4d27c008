/*
 * Carries the id of a structure whose new-structure record was removed.
 */
using System;

namespace LanteFen.Models
{
    public class UserNewStructureRecordRemovedEventArgs : EventArgs
    {
        public UserNewStructureRecordRemovedEventArgs ()
        {
        }

        public int StructureId{ get; set; }
    }
}
