/*
 * Main-thread dispatcher that passes each requested action, wrapped by ExceptionMaskedAction, to
 * the dispatch delegate supplied at construction.
 */
using System;
using Cirrious.CrossCore.Core;
using EvdaFen.Threading;

namespace Cirrious.MvvmCross.Unity.Views
{
	public abstract class MvxUnityUIThreadDispatcher : MvxMainThreadDispatcher
	{
		private readonly Action<Action> _dispatcher;

		protected MvxUnityUIThreadDispatcher (Action<Action> dispatcher)
		{
			_dispatcher = dispatcher;
		}

		public bool RequestMainThreadAction (Action action)
		{
			_dispatcher (() => MvxMainThreadDispatcher.ExceptionMaskedAction (action));
			// Returns true once the action is handed off, which may be before it has run.
			return true;
		}
	}
}
