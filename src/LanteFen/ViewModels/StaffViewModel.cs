/*
 * Acts as the view model for a staff character, turning view commands into model updates and
 * published messages. Entering a structure publishes an arrival message, sets the staff's action
 * from the structure type, stores its position and reschedules notifications. Leaving removes a
 * finished obstacle, returns the staff to idle and reassigns staff to search. Accepting an
 * interaction stores the staff position before starting it with the guest. Clicking a staff in the
 * "interact" action focuses the camera on its guest and opens that guest's info. Init must run
 * first, since every command reads UserCharacter.
 */
#define EVDAFEN_DEBUG_TRACE
using UnityEngine;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.ViewModels;
using System.Linq.Expressions;
using System.ComponentModel;
using Cirrious.CrossCore.WeakSubscription;
using LanteFen.Messages;
using LanteFen.Services;
using EvdaFen;
using System.Linq;


namespace LanteFen.ViewModels
{
    public class StaffViewModel : UserCharacterViewModel
    {
        public StaffViewModel()
        {

        }
        
        
        public override void Init(UserCharacterViewModel.Parameters parameters)
        {
            base.Init(parameters);
            // Registering the subscription with AddDisposable ties its lifetime to this view
            // model; OnActionChanged then runs whenever the character's ActionType changes.
            AddDisposable(UserCharacter.WeakSubscribe(() => UserCharacter.ActionType, OnActionChanged ) );
        }
        
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
            }
            // Base disposal runs whether disposing is true or false.
            base.Dispose(disposing);
        }
        
        
        
        #region respect commands

        private System.Windows.Input.ICommand _enterStructureCommand;
        public System.Windows.Input.ICommand EnterStructureCommand
        {
            // The command is created on first read and the same instance is returned afterwards.
            get { return _enterStructureCommand ?? (_enterStructureCommand = new MvxCommand<UserCharacterViewModel.CharacterParameters>(OnEnterStructure)); }
        }
        private void OnEnterStructure(UserCharacterViewModel.CharacterParameters parameters )
        {
            var action = UserModel.GetUserStructure(parameters.ActionUserStructureId);
            var structure = UserModel.GetStructure(action.StructureId);
            // For example, a structure of type "resource" gives "searching", while "obstacle" or
            // any other type gives "removing".
            var actionTypeToSet = structure.StructureType == "resource" ? "searching" : "removing";
            LanteFen.Messages.StaffArriveStructureMessage message = new StaffArriveStructureMessage(this);
            message.UserCharacterId = UserCharacter.UserCharacterId;
            // The arrival message is published before the model update below, so the character's
            // action type has not yet been changed at this point.
            Publish(message);
            //what was the staffcharacter action type?  need to determine "removing" resource or obstacle search action type to apply to entering staff
            UserModel.UpdateUserCharacter(UserCharacter.UserCharacterId, actionTypeToSet, parameters.ActionUserStructureId, parameters.Spot);
            UserModel.UpdateUserCharacterPosition(UserCharacter.UserCharacterId, parameters.PositionX, parameters.PositionZ, parameters.Rotation);
            // Notifications are rescheduled only after both the action and position updates.
            Mvx.Resolve<MgrScheduledNotificationService>().ScheduleNotifications();
        }

        private System.Windows.Input.ICommand _leaveStructureCommand;
        public System.Windows.Input.ICommand LeaveStructureCommand
        {
            get { return _leaveStructureCommand ?? (_leaveStructureCommand = new MvxCommand(OnLeaveStructure)); }
        }
        
        protected override void DoCharacterClick ()
        {
            base.DoCharacterClick ();
            if (UserCharacter.ActionType == "interact")
            {
                ShowRushPanelButtonClick ();
            }
        }
        
        private void OnLeaveStructure()
        {
            // Each lookup is skipped when the previous one is null. With no spot, structure ends
            // up null, an error is logged, and the staff is still set to idle below.
            var staffStructureSpot = UserModel.GetUserStructureSpotByUserCharacterId(UserCharacter.UserCharacterId);
            var staffStructure = staffStructureSpot == null ? null : UserModel.GetUserStructure(staffStructureSpot.UserStructureId);
            var structure = staffStructure == null ? null : UserModel.GetStructure (staffStructure.StructureId);
            // An obstacle structure is removed only once its removal flag is set. Otherwise the
            // structure stays and only the staff leaves.
            if (structure != null && structure.StructureType == "obstacle" && staffStructure.IsObstacleRemoved)
            {
                UserModel.RemoveUserStructureImpl(staffStructure, false);
                EvdaFenDebugTrace.TaggedTrace ("RemoveObstacle", "UserCharacterId {0} remove obstacle job finished.", UserCharacter.UserCharacterId);
            }
            else if (structure == null)
            {
                Debug.LogError("Leaving a null structure!!!!!");
            }
            //update staff back to idle
            UserModel.UpdateUserCharacter(UserCharacter.UserCharacterId, "idle", 0, 0);
            //set all found or idle but non searching staff to go look for new stuff 
            UserModel.AssignStaffToSearch();
        }
        
        private System.Windows.Input.ICommand _acceptInteractCommand;
        public System.Windows.Input.ICommand AcceptInteractCommand
        {
            get { return _acceptInteractCommand ?? (_acceptInteractCommand = new MvxCommand<UserCharacterViewModel.CharacterParameters>(DoAcceptInteract)); }
        }
        
        private void DoAcceptInteract(UserCharacterViewModel.CharacterParameters parameters)
        {
            var guest = UserModel.GetUserCharacter(parameters.GuestId);
            
            //I have to sync positon here
            UserModel.UpdateUserCharacterPosition(UserCharacter.UserCharacterId, parameters.PositionX, parameters.PositionZ, parameters.Rotation);
            // Starts the interaction between this staff and the guest, both looked up by id.
            UserModel.StartGuestInteraction(UserCharacter.UserCharacterId, parameters.GuestId);
        }

        #endregion

        
        
        #region property helpers

        private void ShowRushPanelButtonClick()
        {

            // Takes the first character whose StaffUserCharacterId points at this staff. If there
            // is none, no message is published.
            var guest = UserModel.UserCharacterList.Where (x => x.StaffUserCharacterId == UserCharacter.UserCharacterId).FirstOrDefault();
            if (guest == null) 
            {
                return;
            }

            var interaction = UserModel.GetGuestInteraction(guest.GuestInteractionId);
            
            //code to focus camera
            var focusUserCharacterMessage = new FocusUserCharacterMessage(this);
            focusUserCharacterMessage.UserCharacterId = guest.UserCharacterId;
            
            focusUserCharacterMessage.FocusCamera = true;
            focusUserCharacterMessage.OffsetY = 0.5f;
            // The focus, camera tap and guest info messages are published in that order, all for
            // the same guest id.
            Publish(focusUserCharacterMessage);
            
            Publish(new CameraTapMessage(this));
            
            var message = new OpenGuestInfoMessage (this);
            message.UserCharacterId = guest.UserCharacterId;
            
            Publish(message);
        }
        
        #endregion

        #region knockouts & property change responses

        /// <summary>
        /// Because e defaults to null, this can be called directly as well as from the
        /// subscription. The check reads the current ActionType rather than the event arguments.
        /// </summary>
        protected virtual void OnActionChanged (object sender, PropertyChangedEventArgs e = null)
        {
            if (UserCharacter.ActionType == "interact")
            {
            }
        }

        
        #endregion
    }
}
