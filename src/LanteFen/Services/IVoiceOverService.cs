namespace LanteFen.Services
{
    /// <summary>
    /// Plays one of the recorded voice-over lines for a key.
    /// </summary>
    public interface IVoiceOverService
    {
        void Play(string key);
    }
}
