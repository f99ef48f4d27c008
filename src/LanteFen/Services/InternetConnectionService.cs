/*
 * Reports a connection whenever Unity's reachability is anything other than NotReachable, so
 * carrier data and a local network both count. Instance offers one shared object.
 */
using UnityEngine;

namespace LanteFen.Services
{
	public class InternetConnectionService : IInternetConnectionService
	{
		public static readonly InternetConnectionService Instance = new InternetConnectionService();

		public InternetConnectionService ()
		{
		}

		#region IInternetConnectionService implementation

		public bool IsConnected ()
		{
			return Application.internetReachability != NetworkReachability.NotReachable;
		}

		#endregion
	}
}
