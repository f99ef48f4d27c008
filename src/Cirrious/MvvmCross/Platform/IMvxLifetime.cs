/*
 * Lists the application lifetime stages and declares an event raised with lifetime event
 * arguments. Launching is the zero and default value of the stage enum.
 */
using System;

namespace Cirrious.MvvmCross.Platform
{
    public enum MvxLifetimeEvent
    {
        Launching,
        ActivatedFromMemory,
        ActivatedFromDisk,
        Deactivated,
        Closing,
    }

    public interface IMvxLifetime
    {
        event EventHandler<MvxLifetimeEventArgs> LifetimeChanged;
    }
}
