/*
 * Declares a Requested event whose arguments are MvxValueEventArgs of T.
 */
using System;
using Cirrious.CrossCore.Core;

namespace Cirrious.MvvmCross.ViewModels
{
    public interface IMvxInteraction<T>
    {
        event EventHandler<MvxValueEventArgs<T>> Requested;
    }
}
