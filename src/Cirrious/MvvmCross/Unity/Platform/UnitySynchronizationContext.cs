/*
 * Synchronization context whose Post queues each callback, with its state, on the dispatcher's
 * main-thread queue instead of running it inline.
 */
using System.Threading;
using EvdaFen.Threading;

namespace Cirrious.MvvmCross.Unity.Platform
{
	public class UnitySynchronizationContext : SynchronizationContext
	{
		public UnitySynchronizationContext ()
		{
		}

		public override void Post (SendOrPostCallback d, object state)
		{
			UIThreadDispatcher.Instance.EnqueueOnMainThread (() => d (state));
		}
	}
}
