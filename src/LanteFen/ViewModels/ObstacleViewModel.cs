/*
 * Drives an obstacle on the map that a staff member comes to clear. A click, when no other
 * structure action applies, asks for removal. If the tutorial state allows it, the obstacle goes
 * on the search list and is marked as waiting for a worker. When its assigned staff arrives, it
 * moves from waiting to removing and leaves the search list. When the model reports the structure
 * removed with full progress, each found item is offered for collection, XP and statistics are
 * recorded, and either the staff is released or the obstacle is removed at once.
 */
using System;
using System.Windows.Input;

using Cirrious.CrossCore;
using UnityEngine;

using LanteFen.Interactivity;
using LanteFen.Messages;
using LanteFen.Models;
using LanteFen.Models.DB;

using Cirrious.MvvmCross.Localization;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.CrossCore.IoC;

namespace LanteFen.ViewModels
{
    public class ObstacleViewModel : UserStructureViewModel
    {
        public ObstacleViewModel()
            : base()
        {
        }

        #region Properties

        /// <summary>
        /// True from being put on the search list until the assigned staff arrives; it blocks
        /// repeated clicks and queuing it twice.
        /// </summary>
        private bool _isWaitingForWorker;

        public bool IsWaitingForWorker
        {
            get
            {
                return _isWaitingForWorker;
            }
            set
            {
                // Setting the same value again raises no notification.
                if (_isWaitingForWorker == value)
                    return;
                _isWaitingForWorker = value;
                RaisePropertyChanged<bool>(() => IsWaitingForWorker);
            }
        }

        /// <summary>
        /// True while staff work on the obstacle, from their arrival until the removed event.
        /// </summary>
        private bool _isRemoving;

        public bool IsRemoving
        {
            get
            {
                return _isRemoving;
            }
            set
            {
                if (_isRemoving == value)
                    return;
                _isRemoving = value;
                RaisePropertyChanged<bool>(() => IsRemoving);
            }
        }

        private bool _obstacleUnlocked;

        public bool ObstacleUnlocked
        {
            get
            {
                return _obstacleUnlocked;
            }
            set
            {
                _obstacleUnlocked = value;
                RaisePropertyChanged<bool>(() => ObstacleUnlocked);
            }
        }

        #endregion
        DateTime _lastTriggerTime;

        /// <summary>
        /// Set once the removed event for this structure arrives; after that WaitForWorker refuses
        /// to queue it again.
        /// </summary>
        private bool StructureRemoved;

        public override void Init(UserStructureViewModel.Parameters parameters)
        {
            base.Init(parameters);
            IsWaitingForWorker = false;
            _lastTriggerTime = DateTime.Now;
        }

        private InteractionRequest<CollectEffect<Item>> _displayItemRequest;

        public InteractionRequest<CollectEffect<Item>> DisplayItemRequest
        {
            get
            {
                return _displayItemRequest ?? (_displayItemRequest = new InteractionRequest<CollectEffect<Item>>());
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
            }

            base.Dispose(disposing);
        }

        protected override void DoStructureClickWhenNone()
        {

            // Clicks while waiting for a worker are ignored and play no sound.
            if (IsWaitingForWorker == false)
            {
                IMvxSound.Play("ButtonClick");
                CheckRemoveObstacle();
            }
        }

        private ICommand _checkRemoveObstacleCommand;

        public ICommand CheckRemoveObstacleCommand
        {
            get
            {
                return _checkRemoveObstacleCommand ?? (_checkRemoveObstacleCommand = new MvxCommand(CheckRemoveObstacle));
            }
        }

        private void CheckRemoveObstacle()
        {
            if (AllowToRemove() == true)
            {
                WaitForWorker();
            }
        }

        private bool AllowToRemove()
        {
            //if there is a way to not allow to remove obstacle, return false.
            return true;
        }

        /// <summary>
        /// The three early returns keep one obstacle from being queued twice, queued while being
        /// removed, or queued after removal.
        /// </summary>
        protected void WaitForWorker()
        {
            if (IsWaitingForWorker == true)
            {
                return;
            }

            if (IsRemoving == true)
            {
                Debug.LogError("Already scheduled for removing!!!!");
                return;
            }

            if (StructureRemoved == true)
            {
                Debug.LogError("WTF!!! already removed!!!:");
                Debug.LogError("Problem strucutre:" + UserStructure.UserStructureId);
                return;
            }

            // Queuing is allowed while the start tutorial is running, which also finishes that
            // tutorial, or once tutorials have ended and the obstacle-removal tutorial is
            // finished. Otherwise nothing is queued, but the camera tap still goes out.
            bool waitable = false;

            if (UserModel.IsUserTutorialStarted(TutorialId.StartTutorial))
            {
                UserModel.FinishUserTutorial(TutorialId.StartTutorial);
                waitable = true;
            }

            if (UserModel.IsTutorialEnded() && UserModel.IsUserTutorialFinished(TutorialId.RemoveObstacle))
            {
                waitable = true;
            }

            if (waitable)
            {
                IsWaitingForWorker = true;
                UserModel.AddStructureToSearchList(UserStructure.UserStructureId);
            }

            Publish(new CameraTapMessage(this));
        }

        /// <summary>
        /// Only the staff recorded in UserStructure.StaffUserCharacterId counts; arrivals of any
        /// other staff are ignored.
        /// </summary>
        public void OnStaffArriveResource(StaffArriveStructureMessage message)
        {
            if (message.UserCharacterId == UserStructure.StaffUserCharacterId)
            {
                this.IsWaitingForWorker = false;
                EvdaFen.EvdaFenDebugTrace.TaggedTrace("RemoveObstacle", "UserCharacterId {0} starting to remove.", message.UserCharacterId);
                UserModel.ResetStaffUserStructureId(this.UserStructure.UserStructureId);
                this.IsRemoving = true;
                UserModel.RemoveUserStructureFromSearchList(this.UserStructure);
            }
        }

        /// <summary>
        /// Events for other structures are ignored. The removed flag and IsRemoving change even
        /// when progress is not complete, in which case nothing is rewarded.
        /// </summary>
        public void OnUserStructureRemoved(object sender, UserStructureRemovedEventArgs e)
        {
            if (this.UserStructure.UserStructureId != e.UserStructureId)
                return;
            StructureRemoved = true;

            this.IsRemoving = false;

            // ProcessProgress must equal 1 exactly; any other value only logs an error.
            if (ProcessProgress == 1)
            {// completed
                // ItemIdList and QuantityList are read at the same index, so they must be the same
                // length. Each item gets its own display request, and its statistics call runs on
                // the main thread.
                for (int i = 0; i < e.SearchItemPackage.ItemIdList.Count; i++)
                {
                    var item = UserModel.GetItem(e.SearchItemPackage.ItemIdList[i]);

                    this.RaiseRequest(this.DisplayItemRequest, new CollectEffect<Item>()
                    {
                        Value = item,
                        Quantity = e.SearchItemPackage.QuantityList[i],
                        OnCollectWithQuantity = TryCollectItem,
                        OnAfterEffect = PublishPickUpItemMessage,
                        ShowRareEffect = true
                    });
                    InvokeOnMainThread(() =>
                    {
                        IStatisticsService.LogExpansionDrop(item.ItemName, "obstacle");
                    });
                }

                if (RemoveEarnXp > 0)
                {
                    UserModel.UpdateUserIncomeRecord("xp", "remove_obstacle", RemoveEarnXp);
                    RaiseDisplayXpRequest(RemoveEarnXp);
                }

                InvokeOnMainThread(() =>
                {
                    IStatisticsService.LogRemoveObstacle(Structure.StructureName);
                });

                var userStructureSpotList = UserModel.GetUserStructureSpotListForUserStructure(this.UserStructure.UserStructureId);
                bool staffReleased = false;
                // Only the first spot holding a staff member is released, because of the break;
                // staffReleased chooses the removal path below.
                foreach (var userStructureSpot in userStructureSpotList)
                {
                    if (userStructureSpot.UserCharacterId > 0)
                    {
                        EvdaFen.EvdaFenDebugTrace.TaggedTrace("RemoveObstacle", "UserCharacterId {0} remove finished.", userStructureSpot.UserCharacterId);
                        UserModel.StaffRemovedObstacle(userStructureSpot.UserCharacterId);
                        staffReleased = true;
                        break;
                    }
                }
                // A released staff takes the obstacle off the map as it leaves (StaffViewModel), so
                // its spot is still there to leave; one cleared without staff goes now.
                if (!staffReleased)
                {
                    UserModel.RemoveUserStructureImpl(this.UserStructure, false);
                }
            }
            else
            {
                EvdaFen.EvdaFenDebugTrace.TaggedError("RemoveObstacle", "Cannot remove because the Progress not finish yet.");
            }
        }

        public void RewardUserRemoveObstacle(int userStructureId)
        {
        }

        /// <summary>
        /// Returns false without earning when the model refuses the item and the call isn't forced.
        /// A voice line plays only for an item the user has never had, checked before EarnItem adds
        /// it. Example: a forced collect of 3 of a new edible item plays edibleitem, earns 3 and
        /// counts 3 toward search quests.
        /// </summary>
        private bool TryCollectItem(Item item, int quantity, bool forced, bool manualClicked)
        {
            if (UserModel.CanEarnItem(item.ItemId, quantity) == false && forced == false)
            {
                return false;
            }
            if (UserModel.GetUserItem(item.ItemId) == null)
            {
                if (item.Edible)
                {
                    IVoiceOverService.Play("edibleitem");
                }
                else
                {
                    IVoiceOverService.Play("nonedibleitem");
                }
            }
            UserModel.EarnItem(item.ItemId, quantity, true);
            UserModel.UpdateUserDynamicQuestByType("search", item.ItemId, quantity);
            if (UserModel.IsUserTutorialStarted(TutorialId.Searching))
            {
                this.Publish(new TutorialDialogMessage(this)
                {
                    ClosePanel = true
                });
                UserModel.FinishUserTutorial(TutorialId.Searching);
            }
            return true;
        }

        /// <summary>
        /// The item argument is ignored; the message carries only the sender.
        /// </summary>
        private void PublishPickUpItemMessage(Item item)
        {
            Publish(new PickUpItemMessage(this));
        }
    }
}
