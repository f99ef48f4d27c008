/*
 * Tracks a request through the waiting, reading and done stages, with Waiting as the default.
 */
namespace Http
{
	public enum RequestState
	{
		Waiting,
		Reading,
		Done
	}
}
