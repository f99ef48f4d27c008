using System;
using System.Diagnostics;

namespace EvdaFen
{
	/// <summary>
	/// Seconds of game time. The game time saved at the last pause is carried on over the time the
	/// application was away, then runs on in real time.
	/// </summary>
	public static class GameTime
	{
		private static readonly object sync = new object();
		private static readonly Stopwatch sinceCalculated = Stopwatch.StartNew();
		private static float previousGameTime;
		private static bool calculated;

		/// <summary>
		/// The game time when it was last calculated or reset.
		/// </summary>
		public static float PreviousGameTime
		{
			get { lock (sync) { return previousGameTime; } }
		}

		public static bool Calculated
		{
			get { lock (sync) { return calculated; } }
		}

		public static float CurrentGameTime
		{
			get { lock (sync) { return previousGameTime + (float)sinceCalculated.Elapsed.TotalSeconds; } }
		}

		/// <summary>
		/// The saved game time plus the seconds from signing out until now.
		/// </summary>
		public static void Calculate(float savedGameTime, DateTime signOutTime, DateTime now)
		{
			lock (sync)
			{
				previousGameTime = savedGameTime + (float)Math.Max(0, (now - signOutTime).TotalSeconds);
				sinceCalculated.Restart();
				calculated = true;
			}
		}

		public static void Reset()
		{
			lock (sync)
			{
				previousGameTime = 0;
				sinceCalculated.Restart();
				calculated = false;
			}
		}
	}
}
