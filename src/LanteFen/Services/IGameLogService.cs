/*
 * A log service initialised with a file path, with pause and resume, and logging with params
 * format arguments.
 */
namespace LanteFen.Services
{
	public interface IGameLogService
	{
		void Init(string filePath);
		void Resume();
		void Pause();
		void Log(string message, params object[] args);
	}
}
