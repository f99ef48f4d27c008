using System;
using System.Collections.Generic;
using Cirrious.MvvmCross.ViewModels;

namespace EvdaFen
{
	/// <summary>
	/// One step of a loading process and its share of the whole.
	/// </summary>
	public class ProgressReportTask
	{
		public string Process;
		public float Percentage;
		public string Message;
	}

	/// <summary>
	/// The overall progress of a loading process made of weighted tasks. Each task reports its
	/// own progress from 0 to 1; TaskCompleted is raised once when a task reaches 1.
	/// </summary>
	public class ProgressReport : MvxNotifyPropertyChanged
	{
		public event Action<ProgressReportTask> TaskCompleted;

		private readonly ProgressReportTask[] tasks;
		private readonly Dictionary<string, float> taskProgress = new Dictionary<string, float>();
		private float progress;

		public ProgressReport(ProgressReportTask[] tasks)
		{
			this.tasks = tasks;
		}

		/// <summary>
		/// Setting it always notifies, so bindings can be refreshed with the same value.
		/// </summary>
		public float Progress
		{
			get { return progress; }
			set
			{
				progress = value;
				RaisePropertyChanged("Progress");
			}
		}

		public void Report(string process, float value)
		{
			ProgressReportTask completed = null;
			float total = 0;
			lock (taskProgress)
			{
				float previous;
				bool known = taskProgress.TryGetValue(process, out previous);
				value = Math.Min(1f, Math.Max(0f, value));
				taskProgress[process] = value;
				foreach (ProgressReportTask task in tasks)
				{
					float p;
					if (taskProgress.TryGetValue(task.Process, out p))
					{
						total += task.Percentage * p;
					}
					if (task.Process == process && value >= 1f && (!known || previous < 1f))
					{
						completed = task;
					}
				}
			}

			Progress = total;

			if (completed != null && TaskCompleted != null)
			{
				TaskCompleted(completed);
			}
		}
	}
}
