using System;

namespace EvdaFen
{
	/// <summary>
	/// The framework's trace: each message goes to the engine log as one line, "[tag] message",
	/// at the log level that matches its trace level.
	/// </summary>
	public static class EvdaFenDebugTrace
	{
		public const string DefaultTag = "EvdaFen";

		public static void Trace(string message)
		{
			Trace(EvdaFenDebugTraceLevel.Diagnostic, DefaultTag, message);
		}

		public static void Trace(string tag, string format, params object[] args)
		{
			Trace(EvdaFenDebugTraceLevel.Diagnostic, tag, format, args);
		}

		public static void Trace(EvdaFenDebugTraceLevel level, string tag, Func<string> message)
		{
			Trace(level, tag, message());
		}

		public static void Trace(EvdaFenDebugTraceLevel level, string tag, string message)
		{
			string line = "[" + tag + "] " + message;
			switch (level)
			{
			case EvdaFenDebugTraceLevel.Diagnostic:
				UnityEngine.Debug.Log(line);
				break;
			case EvdaFenDebugTraceLevel.Warning:
				UnityEngine.Debug.LogWarning(line);
				break;
			default:
				UnityEngine.Debug.LogError(line);
				break;
			}
		}

		/// <summary>
		/// Without arguments the message is taken as it is, so braces in it need no escaping.
		/// </summary>
		public static void Trace(EvdaFenDebugTraceLevel level, string tag, string format, params object[] args)
		{
			Trace(level, tag, args == null || args.Length == 0 ? format : string.Format(format, args));
		}

		public static void TaggedTrace(string tag, string format, params object[] args)
		{
			Trace(EvdaFenDebugTraceLevel.Diagnostic, tag, format, args);
		}

		public static void TaggedWarning(string tag, string format, params object[] args)
		{
			Trace(EvdaFenDebugTraceLevel.Warning, tag, format, args);
		}

		public static void TaggedError(string tag, string format, params object[] args)
		{
			Trace(EvdaFenDebugTraceLevel.Error, tag, format, args);
		}

		public static void TaggedError(string tag, string message, Exception exception)
		{
			Trace(EvdaFenDebugTraceLevel.Error, tag, message);
			UnityEngine.Debug.LogException(exception);
		}
	}
}
