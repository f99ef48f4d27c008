using System;
using System.Collections;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Threading;
using EvdaFen;
using EvdaFen.IO;
using EvdaFen.Threading;
using UnityEngine;
using Xunit;

namespace Tests.Start
{
	/// <summary>
	/// The start's own pieces on the engine stand-in, in a fresh data folder.
	/// </summary>
	[Collection("DataFolder")]
	public class StartTests : IDisposable
	{
		readonly string folder = Path.Combine(Path.GetTempPath(), "start-tests-" + Guid.NewGuid().ToString("N"));
		readonly string previousFolder = Environment.GetEnvironmentVariable("LANTEFEN_DATA");

		/// <summary>
		/// Counts Start calls and returns no application details, so the test sees exactly when and
		/// how often the startup runs it.
		/// </summary>
		class RecordingDelegate : ApplicationDelegate
		{
			public int Starts;

			public override ApplicationDetails CurrentApplicationDetails
			{
				get { return null; }
			}

			protected override void Start()
			{
				Starts++;
			}
		}

		public StartTests()
		{
			Environment.SetEnvironmentVariable("LANTEFEN_DATA", folder);
		}

		public void Dispose()
		{
			Environment.SetEnvironmentVariable("LANTEFEN_DATA", previousFolder);
			if (Directory.Exists(folder))
			{
				Directory.Delete(folder, true);
			}
		}

		/// <summary>
		/// Runs the body as the engine's main thread: a thread of its own, with a fresh scene and
		/// UI thread dispatcher.
		/// </summary>
		internal static void OnMainThread(Action body, int timeoutMilliseconds = 30000)
		{
			Exception error = null;
			// Everything in body runs on this thread, which the engine then treats as its main
			// thread; any exception is caught and kept in error.
			Thread main = new Thread(() =>
			{
				Engine.Reset();
				// The dispatcher may belong to another test's main thread; this scene gets its own.
				UnityEngine.Object.DestroyImmediate(UIThreadDispatcher.Instance.gameObject);
				UIThreadDispatcher.Instantiate();
				try
				{
					body();
				}
				catch (Exception e)
				{
					error = e;
				}
				finally
				{
					// Cleanup runs in finally, so the next test's thread starts from a reset
					// engine even when body throws.
					UnityEngine.Object.DestroyImmediate(UIThreadDispatcher.Instance.gameObject);
					Engine.Reset();
				}
			});
			// As a background thread, a hung body cannot keep the process alive; a timeout fails
			// the test before error is read.
			main.IsBackground = true;
			main.Start();
			Assert.True(main.Join(timeoutMilliseconds), "the main thread did not finish");
			if (error != null)
			{
				// ExceptionDispatchInfo rethrows with the original stack trace, so an assert
				// failing inside body surfaces as the test's own failure.
				ExceptionDispatchInfo.Capture(error).Throw();
			}
		}

		[Fact]
		public void AppDelegateStartupStartsTheDisabledDelegateAfterTwoFrames()
		{
			OnMainThread(() =>
			{
				RecordingDelegate appDelegate = null;
				Engine.LoadScene(() =>
				{
					appDelegate = new GameObject("AppDelegate").AddComponent<RecordingDelegate>();
					appDelegate.enabled = false;
					new GameObject("AppDelegateStartup").AddComponent<AppDelegateStartup>().AppDelegate = appDelegate;
				});

				// After one frame Start has not run; within three more it runs once, and three
				// further frames show it is not run again.
				Engine.Frame();
				Assert.Equal(0, appDelegate.Starts);
				Assert.True(Engine.RunUntil(() => appDelegate.Starts == 1, 3));
				Engine.RunFrames(3);
				Assert.Equal(1, appDelegate.Starts);
			});
		}

		/// <summary>
		/// Increments, waits half a second through ContinueAfterSeconds, then increments again; the
		/// one-element array lets the test see how far it got.
		/// </summary>
		static IEnumerator Count(int[] counter)
		{
			counter[0]++;
			yield return new ContinueAfterSeconds(0.5f);
			counter[0]++;
		}

		[Fact]
		public void WorkQueuedFromAnotherThreadRunsOnTheMainThreadEachFrame()
		{
			OnMainThread(() =>
			{
				Thread ranOn = null;
				int[] kept = new int[1], removed = new int[1];
				UIThreadDispatcher.TaskNode removedNode = null;
				Thread worker = new Thread(() =>
				{
					UIThreadDispatcher.Instance.EnqueueOnMainThread(() => ranOn = Thread.CurrentThread);
					UIThreadDispatcher.Instance.EnqueueOnMainThread(Count(kept));
					removedNode = UIThreadDispatcher.Instance.EnqueueOnMainThread(Count(removed));
				});
				worker.IsBackground = true;
				worker.Start();
				Assert.True(worker.Join(5000));

				// The node removed before any frame never runs, so removing it a second time
				// returns false.
				Assert.True(UIThreadDispatcher.Instance.RemoveTaskFromMainThread(removedNode));
				Assert.Null(ranOn);
				// Three frames run the queued action on this thread and bring the kept coroutine
				// to its wait, so kept is 1, not 2.
				Engine.RunFrames(3);

				Assert.Same(Thread.CurrentThread, ranOn);
				Assert.Equal(1, kept[0]);
				Assert.Equal(0, removed[0]);
				Assert.False(UIThreadDispatcher.Instance.RemoveTaskFromMainThread(removedNode));

				// A started coroutine is stopped at its next step.
				UIThreadDispatcher.TaskNode started = UIThreadDispatcher.Instance.EnqueueOnMainThread(Count(removed));
				// After two frames the coroutine has made its first increment; removing it then
				// stops it before the second, while kept reaches 2 once its half-second wait ends.
				Engine.RunFrames(2);
				Assert.True(UIThreadDispatcher.Instance.RemoveTaskFromMainThread(started));
				Assert.True(Engine.RunUntil(() => kept[0] == 2, 60));
				Assert.Equal(1, removed[0]);
			});
		}

		[Fact]
		public void ExecuteOnMainThreadReturnsOnlyOnceTheFrameRanIt()
		{
			OnMainThread(() =>
			{
				bool ran = false, returned = false;
				Thread worker = new Thread(() =>
				{
					UIThreadDispatcher.Instance.ExecuteOnMainThread(() => ran = true);
					returned = ran;
				});
				worker.IsBackground = true;
				worker.Start();
				// ExecuteOnMainThread blocks the worker, so with no frame run it is still alive
				// after 200 ms. Frames then run the action, and returned being true shows ran was
				// already set when the call returned.
				Assert.False(worker.Join(200));
				Engine.RunUntil(() => !worker.IsAlive, 100);
				Assert.True(worker.Join(5000));
				Assert.True(returned);
			});
		}

		[Fact]
		public void GameTimeCarriesTheSavedTimeOverTheTimeAway()
		{
			DateTime signOut = new DateTime(2026, 1, 1, 12, 0, 0);
			// Worked case: 100 saved seconds plus 10 minutes away gives 100 + 600 = 700 as
			// PreviousGameTime, and the current time may have moved up to 60 past it.
			GameTime.Calculate(100f, signOut, signOut.AddMinutes(10));

			Assert.True(GameTime.Calculated);
			Assert.Equal(700f, GameTime.PreviousGameTime);
			Assert.InRange(GameTime.CurrentGameTime, 700f, 760f);

			// Reset clears the calculation, and the current time starts again near zero.
			GameTime.Reset();
			Assert.False(GameTime.Calculated);
			Assert.InRange(GameTime.CurrentGameTime, 0f, 60f);
		}

		[Fact]
		public void PreferencesAreKeptOnlyOnceSaved()
		{
			ApplicationDetails details = new ApplicationDetails { ApplicationVersion = "1.36.0" };
			StoragePath.Instantiate(details);
			Preferences.Instantiate(StoragePath.Instance, details);
			Preferences.Instance.SetInt("count", 3);
			Preferences.Instance.SetFloat("MusicVolume", 0.5f);
			Preferences.Instance.SetHashtable("config", new Hashtable { { "bundle", new Hashtable { { "name", "a" } } } });
			Preferences.Instance.Save();
			// Set after Save, so the reloaded instance must not have this key.
			Preferences.Instance.SetString("unsaved", "x");

			Preferences.Instantiate(StoragePath.Instance, details);
			Assert.Equal(3, Preferences.Instance.GetInt("count"));
			Assert.Equal(0.5f, Preferences.Instance.GetFloat("MusicVolume", 1.0f));
			Assert.IsType<Hashtable>(Preferences.Instance.GetHashtable("config")["bundle"]);
			Assert.False(Preferences.Instance.HasKey("unsaved"));

			// DeleteAll followed by Save empties the stored values, so after the reload GetFloat
			// falls back to its default of 1.0.
			Preferences.Instance.DeleteAll();
			Preferences.Instance.Save();
			Preferences.Instantiate(StoragePath.Instance, details);
			Assert.False(Preferences.Instance.HasKey("count"));
			Assert.Equal(1.0f, Preferences.Instance.GetFloat("MusicVolume", 1.0f));
		}

		[Fact]
		public void ProgressReportWeighsTasksAndReportsEachCompletedOnce()
		{
			ProgressReport report = new ProgressReport(new ProgressReportTask[]
			{
				new ProgressReportTask { Process = "IslandLoad", Percentage = 0.25f },
				new ProgressReportTask { Process = "WorldLoad", Percentage = 0.75f },
			});
			int completed = 0;
			report.TaskCompleted += task => completed++;

			// Worked numbers: WorldLoad half done weighs 0.5 × 0.75 = 0.375, and IslandLoad done
			// adds 0.25 for 0.625. Reporting IslandLoad twice fires TaskCompleted once, and
			// TaskCompletedBits is 1, matching the first task alone.
			report.Report("WorldLoad", 0.5f);
			Assert.Equal(0.375f, report.Progress, 3);
			report.Report("IslandLoad", 1f);
			report.Report("IslandLoad", 1f);
			Assert.Equal(0.625f, report.Progress, 3);
			Assert.Equal(1, completed);
			Assert.Equal(1, report.TaskCompletedBits);
		}
	}
}
