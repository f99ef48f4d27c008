/*
 * String constants naming three camera focus modes: none, once and continue.
 */
namespace LanteFen.Models.DB
{
    public class CameraFocusType
    {
        public const string None = "none";
        public const string Once = "once";
        public const string Continue = "continue";
    }
}
