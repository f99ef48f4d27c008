// Stands in for MvvmCross CrossCore's MvxDelegateExtensionMethods (raising value events).
using System;

namespace Cirrious.CrossCore.Core
{
    public static class MvxDelegateExtensionMethods
    {
        public static void Raise<T>(this EventHandler<MvxValueEventArgs<T>> eventHandler, object sender, T value)
        {
            var handler = eventHandler;
            if (handler != null)
                handler(sender, new MvxValueEventArgs<T>(value));
        }
    }
}
