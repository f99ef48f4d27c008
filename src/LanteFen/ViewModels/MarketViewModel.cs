/*
 * Map view model for the market structure. It keeps two flags: whether any of this structure's
 * market slots can be collected, and whether the market has an item. It computes them once in Init
 * and again on each slot update or slot collect event for this structure. Their setters raise
 * change notifications only when a value actually changes. The click override opens
 * MarketPanelViewModel with animation, unless the tutorial has not ended or a UI panel is already
 * open.
 */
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
	public class MarketViewModel : UserStructureViewModel
	{		
		#region Properties
		private bool _isMarketSlotCollectable;
		public bool IsMarketSlotCollectable
		{
			get
			{ 
				return _isMarketSlotCollectable;
			}
			set
			{ 
				// Both flags are recomputed on every slot event, so unchanged values are filtered
				// out here to avoid repeated notifications.
				if (_isMarketSlotCollectable == value)
				{
					return;
				}

				_isMarketSlotCollectable = value;
				RaisePropertyChanged(() => IsMarketSlotCollectable);
			}
		}

		private bool _marketHasItem;
		public bool MarketHasItem
		{
			get
			{ 
				return _marketHasItem;
			}
			set
			{ 
				if (_marketHasItem == value)
				{
					return;
				}

				_marketHasItem = value;
				RaisePropertyChanged(() => MarketHasItem);
			}
		}
		#endregion //Properties

		#region Constructor
		public MarketViewModel()
		{
		}
		#endregion //Constructor
		
		public override void Init(Parameters parameters)
		{
			base.Init(parameters);

			// Computed once before subscribing, so the flags are correct before the first event
			// arrives.
			OnUserMarketSlotUpdated();

			AddDisposable(UserModel.UserMarketSlotUpdated.WeakSubscribe(OnUserMarketSlotUpdated));
			AddDisposable(UserModel.UserMarketSlotCollected.WeakSubscribe(OnUserMarketSlotCollected));
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
			}
			
			base.Dispose(disposing);
		}

		#region Event Handlers
		private void OnUserMarketSlotUpdated(object sender, UserMarketSlotUpdatedEventArgs e)
		{
			// Slot events carry a structure id; events for any other structure are ignored.
			if (e.StructureId != Structure.StructureId)
			{
				return;
			}

			OnUserMarketSlotUpdated();
		}

		private void OnUserMarketSlotUpdated()
		{
			IsMarketSlotCollectable = UserModel.HasCollectableUserMarketSlot(Structure.StructureId);
			// Unlike the collectable check, this call takes no structure id.
			MarketHasItem = UserModel.MarketHasItem();
		}

		private void OnUserMarketSlotCollected(object sender, UserMarketSlotCollectedEventArgs e)
		{		
			if (e.StructureId != Structure.StructureId)
			{
				return;
			}

			OnUserMarketSlotUpdated();
		}
		#endregion //Event Handlers

		#region Input 
		protected override void DoStructureClickWhenNone()
		{
			// The hint button is hidden on any click, even when the checks below stop the panel
			// from opening.
			this.ShowHintButton = false;

			if (!UserModel.IsTutorialEnded())
			{
				return;
			}

			if (UserModel.UserData.IsUIPanelOpened)
			{
				return;
			}

			// UpdateUIProcess is true, so the panel subscribes to close-panel messages in its
			// Init.
			this.ShowViewModel<MarketPanelViewModel>(new MarketPanelViewModel.Parameters()
			{
				UserStructureId = UserStructure.UserStructureId,
				WithAnimation = true,
				UpdateUIProcess = true,
			});
		}
		#endregion //Input
	}
}
