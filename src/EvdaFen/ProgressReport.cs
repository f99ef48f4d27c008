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
	/// own progress from 0 to 1; TaskCompleted is raised once when a task reaches 1, and its bit
	/// (by its place in the task list) is set in TaskCompletedBits.
	/// </summary>
	public class ProgressReport : MvxNotifyPropertyChanged
	{
		public event Action<ProgressReportTask> TaskCompleted;

		private readonly ProgressReportTask[] tasks;
		private readonly Dictionary<string, float> taskProgress = new Dictionary<string, float>();
		private float progress;
		private string process;
		private int taskCompletedBits;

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

		/// <summary>
		/// The message of the task reported last.
		/// </summary>
		public string Process
		{
			get { return process; }
			private set
			{
				process = value;
				RaisePropertyChanged("Process");
			}
		}

		public int TaskCompletedBits
		{
			get { return taskCompletedBits; }
			private set
			{
				taskCompletedBits = value;
				RaisePropertyChanged("TaskCompletedBits");
			}
		}

		public void Report(string process, float value)
		{
			ProgressReportTask completed = null;
			ProgressReportTask reported = null;
			int completedBit = 0;
			float total = 0;
			lock (taskProgress)
			{
				float previous;
				bool known = taskProgress.TryGetValue(process, out previous);
				value = Math.Min(1f, Math.Max(0f, value));
				taskProgress[process] = value;
				for (int i = 0; i < tasks.Length; i++)
				{
					ProgressReportTask task = tasks[i];
					float p;
					if (taskProgress.TryGetValue(task.Process, out p))
					{
						total += task.Percentage * p;
					}
					if (task.Process == process)
					{
						reported = task;
						if (value >= 1f && (!known || previous < 1f))
						{
							completed = task;
							completedBit = 1 << i;
						}
					}
				}
			}

			if (reported != null)
			{
				Process = reported.Message;
			}
			Progress = total;

			if (completed != null)
			{
				TaskCompletedBits |= completedBit;
				if (TaskCompleted != null)
				{
					TaskCompleted(completed);
				}
			}
		}
	}
}
