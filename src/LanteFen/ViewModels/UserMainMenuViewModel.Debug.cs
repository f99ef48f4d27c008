/*
 * Repairs saved staff and guest interaction records, opens the storage panel twice in a row,
 * starts obstacle generation with fixed sizes, and connects the in-app purchase service to this
 * view model. The repair pass walks UserModel.UserCharacterList three times: it finds interacting
 * staff, links each one to the character that shares its interaction start time, and then returns
 * leftover guests to idle. InitIap registers the purchase service as a singleton and hooks its
 * Inited property and its purchase events before calling Init. The nested classes at the end only
 * hold values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Cirrious.CrossCore;
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.MvvmCross.Plugins.Messenger;
using EvdaFen;
using EvdaFen.Data;
using EvdaFen.IO;
using EvdaFen.SelbeTia;
using EvdaFen.SelbeTia.Announcement;
using EvdaFen.Services.Iap;
using EvdaFen.Services.Polljoy;
using LanteFen.Interactivity;
using LanteFen.Models;
using LanteFen.Models.DB;
using LanteFen.Services;
using RAIN.Action;
using RAIN.Serialization;
using UnityEngine;
using Vectrosity;
using Vector3 = UnityEngine.Vector3;
using Object = UnityEngine.Object;
using Debug = UnityEngine.Debug;


namespace LanteFen.ViewModels
{
    public partial class UserMainMenuViewModel : BaseViewModel
    {	
        /// <summary>
        /// Update the guest interaction that is relying Staff.
        /// </summary>
        public void UpdateGuestInteractionHack()
        {
            // Staff are found through the character definition (GetCharacter by CharacterId), not
            // through the user record, and only those whose saved action is "interact" count.
            List<UserCharacter> staffList = new List<UserCharacter>();
            foreach (var userCharacter in UserModel.UserCharacterList)
            {
                var character = UserModel.GetCharacter(userCharacter.CharacterId);
                if (character is Staff && userCharacter.ActionType == "interact")
                {
                    staffList.Add(userCharacter);
                }
            }
            List<int> ignoreUserCharacterIds = new List<int>();
            foreach (var staff in staffList)
            {
                // The partner is the first other user character, in list order, whose
                // InteractStartGameTime is the same as this staff member's. For example, staff 7
                // and guest 9 both started at game time 120, so guest 9 gets StaffUserCharacterId
                // 7.
                var guest = UserModel.UserCharacterList.Where(x => x.InteractStartGameTime == staff.InteractStartGameTime && x.UserCharacterId != staff.UserCharacterId).FirstOrDefault();
                if (guest != null)
                {
                    guest.StaffUserCharacterId = staff.UserCharacterId;
                    ignoreUserCharacterIds.Add(guest.UserCharacterId);
                    guest.Save();
                }
                else
                {
                    // A staff member with no partner at the same start time cannot stay in
                    // "interact", so it is set back to idle and saved.
                    staff.ActionType = "idle";
                    staff.Save();
                }
            }
            // This runs after the linking pass, so "interact" records that are still unlinked
            // (StaffUserCharacterId 0) are picked up here, together with any pending
            // "request_interact".
            var invalidGuestList = UserModel.UserCharacterList
                .Where(x => (x.ActionType == "interact" && x.StaffUserCharacterId == 0) || x.ActionType == "request_interact")
                .ToList();
            foreach (var guest in invalidGuestList)
            {
                var character = UserModel.GetCharacter(guest.CharacterId);
                // Only records whose definition is Guest are reset. Staff that match this query
                // keep their state.
                if (character is Guest)
                {
                    if (guest.ActionType == "interact")
                    {
                        guest.ActionType = "idle";
                    }
                    else
                    {
                        guest.ActionType = "idle";
                    }
                    guest.Save();
                }
            }
        }

        public void DoOverlapTest()
        {
            var panelParameters = new StoragePanelViewModel.Parameters();
            panelParameters.UpdateUIProcess = true;
            ShowViewModel<StoragePanelViewModel>(panelParameters, true);
            panelParameters = new StoragePanelViewModel.Parameters();
            panelParameters.UpdateUIProcess = true;
            ShowViewModel<StoragePanelViewModel>(panelParameters, true);
        }

        public void DoTestRemoval(int TestResource)
        {
            
        }

        public void GenerateObstacles()
        {
            int numberType = 75;
            int numberWidth = 3;
            int numberHeight = 20;
            // The arguments go in height, width, type order: 20, 3, 75.
            DoAutoGenerateObstacle(numberHeight,numberWidth,numberType);

        }

        private void InitIap()
        {
            var androidIapKey = EvdaFenApplicationDetails.CurrentDetails.AndroidIapKey;
            IIapService iapModel = IapService.Instantiate();
            // The service is registered before anything else so that other code resolving
            // IIapService through Mvx gets this same instance.
            Mvx.RegisterSingleton<IIapService>(iapModel);
			
            iapModel.RegisterProducts(UserModel.IapProductList.Select(x => x.Sku).ToArray());
            AddDisposable(iapModel.WeakSubscribe(
                () => iapModel.Inited,
                OnIapInited
            ));
            // The weak subscription only reports later changes, so a service that is already
            // initialised is passed to OnIapInited directly.
            if (iapModel.Inited)
            {
                OnIapInited(iapModel, new PropertyChangedEventArgs("Inited"));
            }
            // The purchase event subscriptions are added through AddDisposable, so they end with
            // this view model. They are set up before Init so that events raised during
            // initialisation are received.
            AddDisposable(new MvxWeakEventSubscription<IIapService, IapSucceededEventArgs>(
                iapModel, "PurchaseSucceeded", OnPurchaseSucceeded));
            AddDisposable(new MvxWeakEventSubscription<IIapService, EventArgs>(
                iapModel, "PurchaseFailed", OnPurchaseFailed));
            iapModel.Init(androidIapKey);
        }

        /// <summary>
        /// Holds a tile group together with a list of float arrays, a list of existing ids and a
        /// cap.
        /// </summary>
        internal class LandSpace
        {
            public UserTileGroup userTileGroup;

            public List<floatExt> spaces;

            public System.Collections.Generic.List<int> existedId;

            public int cap;
        }

        public class intExt
        {
            public int value;
        }

        public class floatExt
        {
            public float[] value;
        }
    }
}
