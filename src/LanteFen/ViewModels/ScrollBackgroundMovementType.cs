namespace LanteFen.ViewModels
{
    /// <summary>
    /// Which way the order boat panel's background scrolls while the boat sails.
    /// </summary>
    public enum ScrollBackgroundMovementType
    {
        Idle = 0,
        Left,
        Right
    }
}
