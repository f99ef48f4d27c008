/*
 * Event arguments carrying one public array of SKUs and nothing else.
 */
using System;

namespace EvdaFen.Services.Iap
{
	public class IapPendingConsumedEventArgs : EventArgs
	{
		public string[] skus;
	}
}
