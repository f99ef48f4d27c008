namespace EvdaFen.WebService
{
	/// <summary>
	/// The setup's state and progress. The service updates this same object, so it may be polled.
	/// </summary>
	public class BundleUpdateServiceSetupProgress : IStateAndProgress
	{
		private volatile string errorMessage;

		public ProgressState State { get; private set; }
		public float Progress { get; private set; }
		public BundleErrorType ErrorType { get; private set; }

		public string GetErrorMessage()
		{
			return errorMessage;
		}

		/// <summary>
		/// The setup only unpacks what is already on the device; the update check only asks.
		/// </summary>
		public long GetDiskSpaceRequired()
		{
			return 0;
		}

		public bool IsSpaceAvailableEnough
		{
			get { return ErrorType != BundleErrorType.NotEnoughDiskSpace; }
		}

		internal void Set(ProgressState state, float progress)
		{
			ErrorType = BundleErrorType.None;
			errorMessage = null;
			Progress = progress;
			State = state;
		}

		internal void Fail(BundleErrorType errorType, string message)
		{
			ErrorType = errorType;
			errorMessage = message;
			State = ProgressState.Error;
		}
	}
}
