using System.Threading;
using Cirrious.MvvmCross.Platform;
using Cirrious.MvvmCross.Unity.Platform;
using EvdaFen.Net;

namespace EvdaFen.MvvmCross.Unity.Platform
{
	/// <summary>
	/// The MvvmCross setup of an application started by its ApplicationDelegate. Work posted to
	/// the main thread's synchronization context is run by the UI thread dispatcher, and the
	/// HTTP layer talks to the server named in the delegate's application details.
	/// </summary>
	public abstract class BaseSetup : MvxSetup
	{
		protected ApplicationDelegate ApplicationDelegate { get; private set; }

		protected BaseSetup(ApplicationDelegate applicationDelegate)
		{
			ApplicationDelegate = applicationDelegate;
		}

		public override void Initialize()
		{
			SynchronizationContext.SetSynchronizationContext(new UnitySynchronizationContext());
			base.Initialize();
		}

		protected override void InitializeLastChance()
		{
			HttpRequest.ServerUrl = ApplicationDelegate.CurrentApplicationDetails.ServerUrl;
			base.InitializeLastChance();
		}
	}
}
