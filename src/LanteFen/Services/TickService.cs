/*
 * Publishes a TickMessage through the MvvmCross messenger once a second from a background timer,
 * and serves as the ITickService singleton. The constructor resolves the messenger and starts the
 * timer at once, so IMvxMessenger must be registered before the service is created. Disposing
 * stops the timer.
 */
using System;
using System.Threading;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Core;
using Cirrious.CrossCore.Exceptions;
using Cirrious.MvvmCross.Plugins.Messenger;

namespace LanteFen.Services
{
    public class TickService : MvxSingleton<ITickService>, ITickService
    {
        private IMvxMessenger _messenger;
        private System.Threading.Timer _timer;

        public TickService()
        {
            _messenger = Mvx.Resolve<IMvxMessenger>();

            // The first callback fires one second after construction and then every second, on a
            // thread-pool thread.
            _timer = new System.Threading.Timer(TickCallback, null, TimeSpan.FromSeconds(1),TimeSpan.FromSeconds(1));
        }

        public static TickService Initialise()
        {
            if (MvxSingleton<ITickService>.Instance != null)
                throw new MvxException("You should only initialise TickService once");

            var service = new TickService();
            return service;
        }

        private void TickCallback(object state)
        {
            _messenger.Publish(new TickMessage(this));
        }
		
        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                _timer.Dispose();
                _timer = null;
            }

            base.Dispose(isDisposing);
        }
    }
}
