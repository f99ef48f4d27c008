// Stand-in for the Adjust attribution SDK (com.adjust.sdk): the settings enums and response type; nothing is tracked.
namespace com.adjust.sdk
{
	public class AdjustUtil
	{
		public enum AdjustEnvironment
		{
			Sandbox,
			Production
		}

		public enum LogLevel
		{
			Verbose = 1,
			Debug,
			Info,
			Warn,
			Error,
			Assert
		}
	}

	public class ResponseData
	{
	}
}
