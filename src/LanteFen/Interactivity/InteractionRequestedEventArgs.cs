using System;

namespace LanteFen.Interactivity
{
    /// <summary>
    /// Carries the request's context to the view.
    /// </summary>
    public class InteractionRequestedEventArgs : EventArgs
    {
        public InteractionRequestedEventArgs(object context)
        {
            Context = context;
        }

        public object Context { get; private set; }
    }
}
