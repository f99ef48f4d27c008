/*
 * Backs the market panel for one user structure. Init looks up the user structure, then its
 * structure, then builds one UserMarketSlotViewModel for each market slot of that structure, and
 * each of these gets this panel as its owner. The FocusStructureMessage and AutoPopUpPanelMessage
 * subscriptions exist only after SubscribeCloseCommand runs, and either message closes the panel.
 * DoClose drops those subscriptions, publishes CameraTapMessage, runs the base close and marks the
 * UI panel as closed. ChildDoClose lets the slot view models trigger the same close.
 */
using System;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;
using LanteFen.Models.DB;
using LanteFen.Models;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.CrossCore.WeakSubscription;
using LanteFen.Messages;
using Cirrious.MvvmCross.ViewModels;
using LanteFen.Services;

namespace LanteFen.ViewModels
{
	public class MarketPanelViewModel : BaseViewModel
	{
		#region Properties
		public Structure Structure { get; set; }

		/// <summary>
		/// Looked up in Init from the id in the parameters; Structure is then read through its
		/// StructureId.
		/// </summary>
		public UserStructure UserStructure { get; set; }

		private ObservableCollection<UserMarketSlotViewModel> _userMarketSlotList;
		public ObservableCollection<UserMarketSlotViewModel> UserMarketSlotList
		{
			get
			{ 
				return _userMarketSlotList;
			}
			set
			{ 
				_userMarketSlotList = value;
				RaisePropertyChanged(() => UserMarketSlotList);
			}
		}

		public bool WithAnimation { get; set; }
		#endregion //Properties

		#region Constructor
		public MarketPanelViewModel()
		{
		}
		#endregion //Constructor

		#region Parameters
		public class Parameters : BaseViewModelParameters
		{
			public int UserStructureId { get; set; }
			public bool WithAnimation { get; set; }
		}

		/// <summary>
		/// The three lookups must run in this order: Structure needs UserStructure.StructureId and
		/// the slot list needs Structure.StructureId.
		/// </summary>
		public void Init(Parameters parameters)
		{
			// The close-panel subscription is made only when the caller asks for UI process
			// updates.
			if (parameters.UpdateUIProcess)
			{
				SubscribeClosePanelMessage();
			}
			
			this.WithAnimation = parameters.WithAnimation;

			UserStructure = UserModel.GetUserStructure(parameters.UserStructureId);
			Structure = UserModel.GetStructure(UserStructure.StructureId);
			// The ObservableCollection constructor enumerates the Select, so each slot view model
			// is created and initialised here, once per slot.
			UserMarketSlotList = new ObservableCollection<UserMarketSlotViewModel>(UserModel.GetUserMarketSlotListForStructure(Structure.StructureId).Select(x => CreateViewModel(x)));
		}
		#endregion //Parameters
		#region Subscription
		private MvxSubscriptionToken _onButtonClickedToken;
		private MvxSubscriptionToken _onFocusStructureToken;
		private MvxSubscriptionToken _onAutoPopUpPanelToken;

		private ICommand _subscribeCloseCommand;
		public ICommand SubscribeCloseCommand
		{
			// Created on first access; later reads return the same command instance.
			get { return _subscribeCloseCommand ?? (_subscribeCloseCommand = new MvxCommand(DoSubscribeClose)); }
		}
		/// <summary>
		/// The tokens are kept so that DoClose can unsubscribe both handlers.
		/// </summary>
		public void DoSubscribeClose()
		{
			_onFocusStructureToken = this.Subscribe<FocusStructureMessage>(OnFocusStructure);
			_onAutoPopUpPanelToken = Subscribe<AutoPopUpPanelMessage>(OnAutoPopUpPanel);
		}
		#endregion //Subscription

		#region Dispose
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
			}

			base.Dispose(disposing);
		}
		#endregion //Dispose

		#region Private Method
		/// <summary>
		/// The child holds a reference back to this panel, so it can call ChildDoClose; it is
		/// initialised from the slot id alone.
		/// </summary>
		private UserMarketSlotViewModel CreateViewModel(UserMarketSlot userMarketSlot)
		{
			var userMarketSlotViewModel = new UserMarketSlotViewModel(this);
			userMarketSlotViewModel.Init(new UserMarketSlotViewModel.Parameters { 
				UserMarketSlotId = userMarketSlot.UserMarketSlotId,
			});
			return userMarketSlotViewModel;
		}
		#endregion //Private Member

		#region Message
		private void OnFocusStructure(FocusStructureMessage message)
		{
			DoClose();
		}

		private void OnAutoPopUpPanel(AutoPopUpPanelMessage message)
		{
			DoClose();
		}
		#endregion //Message

		#region Close
		public void ChildDoClose()
		{	
			DoClose();
		}

		/// <summary>
		/// Each token is checked for null and then reset to null, so a repeated close, or a close
		/// before DoSubscribeClose ran, skips the unsubscribe step. Always returns true.
		/// </summary>
		protected override bool DoClose()
		{
			if (_onFocusStructureToken != null)
			{
				this.Unsubscribe(_onFocusStructureToken);
				_onFocusStructureToken = null;
			}

			if (_onAutoPopUpPanelToken != null)
			{
				this.Unsubscribe(_onAutoPopUpPanelToken);
				_onAutoPopUpPanelToken = null;
			}

			Publish(new CameraTapMessage(this));
			
			base.DoClose();
			UpdateUIPanelOpened(false);
			return true;
		}
		#endregion //Close
	}
}
