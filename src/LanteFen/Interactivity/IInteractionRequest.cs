using System;

namespace LanteFen.Interactivity
{
    /// <summary>
    /// A request from a view model that its view shows something; the view listens on Raised.
    /// </summary>
    public interface IInteractionRequest
    {
        event EventHandler<InteractionRequestedEventArgs> Raised;
    }
}
