/*
 * Handles taps, coin and XP collection, and upgrades for a house structure on top of
 * UserStructureViewModel. A tap either collects, once the stored coins reach CollectCoinCap, or
 * opens the info view. Collection and upgrade both close the info view first.
 */
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.MvvmCross.Plugins.Sound;
using LanteFen.Interactivity;
using LanteFen.Models;
using LanteFen.Models.DB;
using LanteFen.Messages;
using UnityEngine;

namespace LanteFen.ViewModels
{
	public class HouseViewModel : UserStructureViewModel
	{
		#region Constructor
		public HouseViewModel ()
		:base()
		{
		}
		#endregion

		protected override void Dispose (bool disposing)
		{
			if (disposing) {
			}

			base.Dispose (disposing);
		}

		/// <summary>
		/// A house at or over its coin cap collects on tap. Below the cap, the info view opens only
		/// once the tutorial has ended, so tutorial taps do nothing beyond hiding the hint button.
		/// </summary>
		protected override void DoStructureClickWhenNone ()
		{
			ShowHintButton = false;
			if (IUserStructure.CurrentCollectCoin >= CollectCoinCap) {
				DoCollect ();
			} else {
				if (!UserModel.IsTutorialEnded ())
					return;
				RaiseRequest (OpenInfoViewRequest);
			}
		}

		protected override void DoCollect ()
		{
			RaiseRequest (CloseInfoViewRequest);
			// The coin and XP totals are truncated to int and read before CollectUserStructure
			// runs, so the effects show the amounts as they stood at the tap.
			int income = (int)IUserStructure.CurrentCollectCoin;
			int xp = (int)IUserStructure.CurrentCollectXp;
			if (income > 0) {
				CollectEffect.Multiple (income, RaiseDisplayCoinRequest);
			}
			if (xp > 0) {
				RaiseRequest (DisplayXpRequest, new CollectEffect<int> { Value = xp, OnAfterEffect = OnEarnXp });
			}
			UserModel.CollectUserStructure (UserStructure.UserStructureId);
		}

		protected override void DoUpgrade ()
		{
			RaiseRequest (CloseInfoViewRequest);
			// The info view is closed even when an open factory or UI panel blocks the upgrade
			// panel.
			if (UserModel.UserData.IsFactoryPanelOpened || UserModel.UserData.IsUIPanelOpened) 
				return;
			var parameters = new CollectUpgradePanelViewModel.Parameters ();
			parameters.UserStructureId = UserStructure.UserStructureId;
			parameters.UpdateUIProcess = true;
			ShowViewModel<CollectUpgradePanelViewModel> (parameters, true);
		}

	}
}
