/*
 * Backs a prompt about an item that needs storage space. Init refreshes the user's storage record,
 * loads the item, and keeps the object name and factory item id to send back. Discard closes the
 * panel and publishes a ForceStorageMessage with ForceStorage false carrying those values. Upgrade
 * closes the panel and opens the storage panel. Closing clears the UI-panel-opened flag only when
 * the panel was opened with UpdateUIProcess.
 */
using System.Windows.Input;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.ViewModels;
using LanteFen.Messages;
using LanteFen.Models;
using LanteFen.Models.DB;

namespace LanteFen.ViewModels
{
        public class PayForStorageViewModel : BaseViewModel
        {
            public class Parameters : BaseViewModelParameters 
            {
                public int ItemId { get; set; }
                public string ObjectName { get; set; }
                public int UserFactoryItemId { get; set; }
            }

            public Item Item { get; set; }
            /// <summary>
            /// Remembered from Init so that DoClose knows whether to clear the UI-panel-opened
            /// flag.
            /// </summary>
            private bool _updateUI;

            private ICommand _discardCommand;
            private MvxSubscriptionToken _onButtonClickedToken;

            private ICommand _upgradeCommand;

            public PayForStorageViewModel()
            {
            }

            public string ObjectName { get; set; }
            public int UserFactoryItemId { get; set; }

            public void Init(Parameters parameters)
            {
                _updateUI = parameters.UpdateUIProcess;
                if (parameters.UpdateUIProcess)
                {
                    SubscribeClosePanelMessage();
                }

                UserModel.UpdateUserStorageRecord();
                Item = UserModel.GetItem(parameters.ItemId);
                ObjectName = parameters.ObjectName;
                UserFactoryItemId = parameters.UserFactoryItemId;
            }

            public ICommand DiscardCommand
            {
                get { return _discardCommand ?? (_discardCommand = new MvxCommand(DoDiscard)); }
            }

            private void DoDiscard()
            {
                // Closes before publishing, so listeners receive the message after this panel has
                // already closed.
                DoClose();
                Publish(new ForceStorageMessage(this)
                    {
                        ForceStorage = false,
                        ObjectName = ObjectName,
                        UserFactoryItemId = UserFactoryItemId,
                    });
       
            }

            public ICommand UpgradeCommand
            {
                get { return _upgradeCommand ?? (_upgradeCommand = new MvxCommand(DoUpgrade)); }
            }

            private void DoUpgrade()
            {
                DoClose();
                // The storage panel is opened with UpdateUIProcess true, the setting this class
                // also uses to decide on subscribing to close messages.
                ShowViewModel<StoragePanelViewModel>(new StoragePanelViewModel.Parameters()
                    {
                        UpdateUIProcess = true
                    });
            }

            /// <summary>
            /// Always returns true. The opened flag is cleared after the base close runs.
            /// </summary>
            protected override bool DoClose()
            {
                base.DoClose ();
                if (_updateUI)
                {
                    UpdateUIPanelOpened(false);
                }
                return true;
            }

        }
}
