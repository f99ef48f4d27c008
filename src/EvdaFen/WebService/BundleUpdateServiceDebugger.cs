using UnityEngine;

namespace EvdaFen.WebService
{
	/// <summary>
	/// Holds the service a tester works on, so it can be looked at in the inspector.
	/// </summary>
	public class BundleUpdateServiceDebugger<T> : MonoBehaviour where T : BundleUpdateService
	{
		public T BundleUpdateService;
	}
}
