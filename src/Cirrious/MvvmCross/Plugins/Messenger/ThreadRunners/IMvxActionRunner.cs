/*
 * Runs a given action, leaving where and how it runs to the implementation.
 */
using System;

namespace Cirrious.MvvmCross.Plugins.Messenger.ThreadRunners
{
    public interface IMvxActionRunner
    {
        void Run(Action action);
    }

}
