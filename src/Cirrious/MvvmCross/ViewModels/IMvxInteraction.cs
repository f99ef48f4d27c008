/*
 * Declares a Requested event that carries plain event arguments.
 */
using System;

namespace Cirrious.MvvmCross.ViewModels
{
    public interface IMvxInteraction
    {
        event EventHandler Requested;
    }
}
