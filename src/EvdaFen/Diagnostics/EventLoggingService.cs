/*
 * Sends each logged event to a list of loggers, after merging in default parameters the caller did
 * not set. LogEvent checks the current thread's name to decide whether it is running on the main
 * thread. It then calls Dispatch, which calls threadable loggers directly from other threads.
 * Every other logger call is queued onto the main thread through the MvvmCross dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using Cirrious.CrossCore.Core;
using Amib.Threading;

namespace EvdaFen.Diagnostics
{
    public class EventLoggingService : IEventLoggable
    {
		private SmartThreadPool threadPool;
        private List<IEventLoggable> EventLoggables { get; set; }
        public Dictionary<string, object> DefaultParams { get; private set; }

        public EventLoggingService(IEnumerable<IEventLoggable> eventLoggables, Dictionary<string, object> defaultParams = null)
        {
            // Copying the sequence means later changes to the caller's collection do not change
            // who receives events.
            EventLoggables = new List<IEventLoggable>(eventLoggables);
            DefaultParams = defaultParams;

			STPStartInfo threadPoolStartInfo = new STPStartInfo();
			threadPoolStartInfo.IdleTimeout = 10000;
			threadPoolStartInfo.MaxWorkerThreads = 4;
			threadPoolStartInfo.MinWorkerThreads = 2;
			threadPoolStartInfo.ThreadPriority = ThreadPriority.Normal;
			this.threadPool = new SmartThreadPool(threadPoolStartInfo);
        }

        public bool IsThreadable { get { return true; } }
		
		public void Dispatch( bool CallerIsMain, string eventName, Dictionary<string, object> Params )
		{
			for( int i=0; i < EventLoggables.Count; i++ )
			{
				if( EventLoggables[i].IsThreadable && !CallerIsMain )
				{
					EventLoggables[i].LogEvent( eventName, Params );
				}
				else
				{
					IMvxMainThreadDispatcher mainThreadDispatcher = MvxSingleton<IMvxMainThreadDispatcher>.Instance;
					// With no registered dispatcher, the event is silently skipped for this
					// logger.
					if(mainThreadDispatcher != null)
					{
						// Each queued lambda needs its own copy of the index; capturing i directly
						// would read the loop's final value when the action runs later.
						int k = i;
						mainThreadDispatcher.RequestMainThreadAction( () => {
							EventLoggables[k].LogEvent( eventName, Params );
						});
					}
				}
			}
		}

        public void LogEvent(string eventName, Dictionary<string, object> parameters)
        {
            Dictionary<string, object> curParams = new Dictionary<string, object>(parameters);
            if (DefaultParams != null)
            {
                foreach (KeyValuePair<string, object> Param in DefaultParams)
                {
                    // Values supplied by the caller win over defaults with the same key.
                    if (curParams.ContainsKey(Param.Key))
                    {
                        // Already there!
                    }
                    else
                    {
                        curParams.Add(Param.Key, Param.Value);
                    }
                }
            }

			bool CallerIsMain = false;
			try
			{
				// Unnamed threads have a null Name, so Contains throws and the catch leaves
				// CallerIsMain false.
				if(Thread.CurrentThread.Name.Contains("UnityMain"))
				{
					CallerIsMain = true;
				}
			}
			catch(Exception ex)
			{
				// Failed.
			}
			Dispatch(CallerIsMain, eventName, curParams);
        }
    }

}
