namespace LanteFen.Services
{
    /// <summary>
    /// The once-a-second clock; each tick is published as a TickMessage.
    /// </summary>
    public interface ITickService
    {
    }
}
