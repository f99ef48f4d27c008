using System;
using LanteFen.Models.DB;

namespace LanteFen.Models
{
    /// <summary>
    /// User character position changed event arguments.
    /// </summary>
    public class UserCharacterPositionChangedEventArgs : EventArgs
    {
        public int UserCharacterId { get; set; }
    }

    /// <summary>
    /// User character desire structure hinted event arguments.
    /// </summary>
    public class UserCharacterDesireStructureHintedEventArgs : EventArgs
    {
        /// <summary>
        /// Names the guest that wants the structure.
        /// </summary>
        public int UserCharacterId { get; set; }
        /// <summary>
        /// Is "house" or "facility", as raised by the stay-timer hints.
        /// </summary>
        public string DesireHintStructureType { get; set; }
    }
}
