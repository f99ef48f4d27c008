using System;

namespace LanteFen.Interactivity
{
    /// <summary>
    /// A request that carries no context.
    /// </summary>
    public class InteractionRequest : IInteractionRequest
    {
        public event EventHandler<InteractionRequestedEventArgs> Raised;

        public void Raise()
        {
            var handler = Raised;
            if (handler != null)
            {
                handler(this, new InteractionRequestedEventArgs(null));
            }
        }
    }

    /// <summary>
    /// A request whose context of type T is handed to the view.
    /// </summary>
    public class InteractionRequest<T> : IInteractionRequest
    {
        public event EventHandler<InteractionRequestedEventArgs> Raised;

        public void Raise(T context)
        {
            var handler = Raised;
            if (handler != null)
            {
                handler(this, new InteractionRequestedEventArgs(context));
            }
        }
    }
}
