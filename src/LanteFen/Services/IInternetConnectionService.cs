/*
 * A single check that returns whether an internet connection is present.
 */
namespace LanteFen.Services
{
	public interface IInternetConnectionService
	{
		bool IsConnected();
	}
}
