/*
 * Carries a user structure id plus the amount and type of a resource deduction.
 */
using System;

namespace LanteFen.Models
{
    public class UserStructureResourceDeductedEventArgs : EventArgs
    {
        public UserStructureResourceDeductedEventArgs ()
        {
        }

        public int UserStructureId { get; set; }

        public int DeductValue { get; set; }

        public string DeductType { get; set; }
    }
}
