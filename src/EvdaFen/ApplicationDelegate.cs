using UnityEngine;
using EvdaFen.Threading;

namespace EvdaFen
{
	/// <summary>
	/// The scene object that starts the application. It is placed disabled in the scene and
	/// enabled once the scene is ready, so Awake and Start run then.
	/// </summary>
	public abstract class ApplicationDelegate : MonoBehaviour
	{
		public abstract ApplicationDetails CurrentApplicationDetails { get; }

		/// <summary>
		/// True while the editor's pause button holds the application. Such a pause is not the
		/// application going to the background.
		/// </summary>
		public bool IsEditorPaused { get; private set; }

		protected virtual void Awake()
		{
			// The dispatcher is created here so it belongs to the main thread.
			UIThreadDispatcher.Instantiate();
		}

		/// <summary>
		/// True once Start has run, which sets the application up.
		/// </summary>
		public bool IsStarted { get; private set; }

		protected virtual void Start()
		{
			IsStarted = true;
		}

		protected virtual void OnApplicationFocus(bool focusStatus)
		{
		}

		/// <summary>
		/// Only the editor pauses the application while it stays in the foreground.
		/// </summary>
		protected virtual void OnApplicationPause(bool pause)
		{
			IsEditorPaused = Application.isEditor && pause;
		}

		protected virtual void OnApplicationQuit()
		{
		}
	}
}
