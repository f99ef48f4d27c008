/*
 * Casino structure that opens the slot machine panel when tapped while idle, but only after the
 * tutorial has ended and when no other UI panel is open.
 */
using UnityEngine;
using LanteFen.Models.DB;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.CrossCore;
using LanteFen.Services;
using LanteFen.Messages;
using LanteFen.Models;

namespace LanteFen.ViewModels
{
    public class CasinoViewModel : UserStructureViewModel
    {
        public CasinoViewModel()
        {

        }

        public override void Init(Parameters parameters)
        {
            base.Init(parameters);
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
            // The hint button is hidden even when the checks below return early.
            this.ShowHintButton = false;

            if (!UserModel.IsTutorialEnded())
            {
                return;
            }

            if (UserModel.UserData.IsUIPanelOpened)
            {
                return;
            }

            this.ShowViewModel<SlotMachinePanelViewModel>(new SlotMachinePanelViewModel.Parameters { UpdateUIProcess = true }, true);
        }
    }
}
