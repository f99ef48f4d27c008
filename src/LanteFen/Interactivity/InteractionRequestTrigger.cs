using System;
using Cirrious.CrossCore.WeakSubscription;

namespace LanteFen.Interactivity
{
    /// <summary>
    /// The view's end of an interaction request: bound to a view model's request, it raises
    /// Raised each time that request is raised.
    /// </summary>
    public class InteractionRequestTrigger
    {
        private IInteractionRequest _interactionRequest;

        public event EventHandler<InteractionRequestedEventArgs> Raised;

        public IInteractionRequest InteractionRequest
        {
            get { return _interactionRequest; }
            set
            {
                if (ReferenceEquals(_interactionRequest, value))
                {
                    return;
                }
                if (_interactionRequest != null)
                {
                    _interactionRequest.Raised -= OnRequestRaised;
                }
                _interactionRequest = value;
                if (_interactionRequest != null)
                {
                    _interactionRequest.Raised += OnRequestRaised;
                }
            }
        }

        private void OnRequestRaised(object sender, InteractionRequestedEventArgs e)
        {
            var handler = Raised;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        /// <summary>
        /// Holds the handler's owner weakly; disposing the subscription removes the handler.
        /// </summary>
        public IDisposable WeakSubscribe(EventHandler<InteractionRequestedEventArgs> eventHandler)
        {
            return new MvxWeakEventSubscription<InteractionRequestTrigger, InteractionRequestedEventArgs>(this, "Raised", eventHandler);
        }
    }
}
