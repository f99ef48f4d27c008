/*
 * Exposes a static Execute method; calling it performs no work.
 */
using UnityEngine;

namespace EvdaFen.Net
{
	public static class JitFix
	{
		public static void Execute()
		{
		}
	}
}
