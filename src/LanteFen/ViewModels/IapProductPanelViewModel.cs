/*
 * Shows the in-app purchase panel: a list of products filtered by SelectedProductType, plus an
 * optional "need more coins or gems" message built from the opening parameters. Each row calls
 * Purchase, which checks PurchaseBlocked, connectivity and service availability, then sets
 * PurchaseBlocked and starts the store purchase. The result arrives as an IapMessage in
 * OnProductPurchased, which clears the block and either sets PurchaseProduct or shows a failure
 * alert. The alert handlers share _onButtonClickedToken and unsubscribe it on their first click.
 * Closing the panel clears BuyPanelOpened and tries an interstitial ad the first time.
 */
using System;
using Cirrious.CrossCore;
using UnityEngine;
using Cirrious.MvvmCross.ViewModels;
using LanteFen.Models;
using LanteFen.Models.DB;
using EvdaFen.Diagnostics;
using EvdaFen.Services.Iap;
using EvdaFen.Net;

using LanteFen.Messages;
using Cirrious.MvvmCross.Plugins.Sound;
using Cirrious.MvvmCross.Plugins.Messenger;
using System.Collections.ObjectModel;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Input;

using EvdaFen;
using EvdaFen.CustomerService;
using LanteFen.Services;

using EvdaFen.Services.Adcolony;
using Prime31;





namespace LanteFen.ViewModels
{
	public class IapProductPanelViewModel : BaseViewModel
	{
		private string _selectedProductType;
		private ObservableCollection<IapProductElementViewModel> _list;
		private IapProduct _purchaseProduct;

		/// <summary>
		/// Remembers whether the panel was opened in the UI process, so that DoClose can reset the
		/// UI-panel flag it set.
		/// </summary>
		private bool _updateUI;

		/// <summary>
		/// Holds only the latest alert subscription; each new alert overwrites it.
		/// </summary>
		private MvxSubscriptionToken _onButtonClickedToken;

		#region Parameters
		public class Parameters : BaseViewModelParameters
		{
			public Parameters ()
			{
			}

			public string SelectedProductType { get; set; }

			public int CoinAmount { get; set; }

			public int GemAmount { get; set; }

			public int StructureId { get; set; }

			public int Rating { get; set; }

			public int ItemId { get; set; }

			public string ActionType { get; set; }
		}
		#endregion


		public IapProductPanelViewModel ()
		{
		}

		#region Properties
		public int CoinAmount { get; set; }

		public int GemAmount { get; set; }

		public Item Item { get; set; }

		public Structure Structure { get; set; }

		public StructureRating StructureRating { get; set; }

		public string TitleText { get; set; }

		public string DescriptionText { get; set; }

		public string ActionType { get; set; }

		public string SelectedProductType {
			get {
				return _selectedProductType;
			}
			set {
				_selectedProductType = value;
				RaisePropertyChanged (() => SelectedProductType);
			}
		}

		public ObservableCollection<IapProductElementViewModel> List {
			get {
				return _list;
			}
			set {
				_list = value;
				RaisePropertyChanged (() => List);
			}
		}

		public IapProduct PurchaseProduct {
			get {
				return _purchaseProduct;
			}
			set {
				_purchaseProduct = value;
				RaisePropertyChanged (() => PurchaseProduct);
			}
		}

		public bool PurchaseBlocked { get; set; }

		/// <summary>
		/// Set to false after the first close, so at most one interstitial attempt is made per
		/// panel instance from DoClose.
		/// </summary>
		public bool TryShowAds = true;
		public bool ShowAds = true;
		#endregion

		public void Init (Parameters parameters)
		{
			// In the UI process, the panel publishes a camera tap and listens for the close-panel
			// message before anything else is set up.
			if (parameters.UpdateUIProcess) {
				Publish (new CameraTapMessage (this));
				SubscribeClosePanelMessage ();
			}
			_updateUI = parameters.UpdateUIProcess;

			SelectedProductType = parameters.SelectedProductType;
			PurchaseProduct = null;
			// The list keeps only products whose Type equals the requested type; an unknown type
			// gives an empty list.
			List = new ObservableCollection<IapProductElementViewModel> (UserModel.IapProductList.Where (x => x.Type == SelectedProductType).Select (x => CreateViewModel (x)));

			Subscribe<IapMessage> (OnProductPurchased);

			var iapService = Mvx.Resolve<IIapService> ();
			if (HttpRequest.IsInternetConnectionAvailable) {
				if (!iapService.Inited || !iapService.Available) {
					
					// The message argument is null here, which RetryInitIap never reads. This
					// makes the store initialise and register its SKUs as soon as the panel opens
					// online.
					RetryInitIap (null);
				}
			}
			CoinAmount = parameters.CoinAmount;
			GemAmount = parameters.GemAmount;
			ActionType = parameters.ActionType;
			// A structure id takes precedence, and the item is looked up only when no structure id
			// is given.
			if (parameters.StructureId > 0) {
				Structure = UserModel.GetStructure (parameters.StructureId);
				StructureRating = UserModel.GetStructureRating (parameters.StructureId, parameters.Rating);
			} else if (parameters.ItemId > 0) {
				Item = UserModel.GetItem (parameters.ItemId);
			}
			UpdateDisplayText ();
			UserModel.UserData.BuyPanelOpened = true;

		}

		private IapProductElementViewModel CreateViewModel (IapProduct iapProduct)
		{
			var model = new IapProductElementViewModel (this);
			model.Init (new IapProductElementViewModel.Parameters { IapProductId = iapProduct.IapProductId });
			return model;
		}

		/// <summary>
		/// Coins win over gems when both are positive. For example, CoinAmount 500 with ActionType
		/// "build" gives the title "Need more coins" and the description "[coin]
		/// [FFFFFF]500[000000] needed to buy the " followed by the structure's name.
		/// Structure-based action types read Structure.DisplayName, so they require a StructureId
		/// in the parameters.
		/// </summary>
		private void UpdateDisplayText ()
		{
			if (CoinAmount > 0) {
				TitleText = "Need more coins";
				DescriptionText = "[coin] [FFFFFF]" + CoinAmount + "[000000]";
			} else if (GemAmount > 0) {
				TitleText = "Need more gems";
				DescriptionText = "[gem] [FFFFFF]" + GemAmount + "[000000]";
			}
			switch (ActionType) {
			case "build":
				DescriptionText += " needed to buy the " + Structure.DisplayName;
				break;
			case "rush_build":
				DescriptionText += " needed to rush building the " + Structure.DisplayName;
				break;
			case "upgrade":
				DescriptionText += " needed to upgrade the " + Structure.DisplayName;
				break;
			case "rush_upgrade":
				DescriptionText += " needed to rush upgrading the " + Structure.DisplayName;
				break;
			case "rush_event":
				DescriptionText += " needed to rush the event";
				break;
			case "rush_search":
				DescriptionText += " needed to rush search the " + Structure.DisplayName;
				break;
			case "rush_interaction":
				DescriptionText += " needed to rush the interaction";
				break;
			case "upgrade_storage":
				DescriptionText += " needed to expand your Storage";
				break;
			case "buy_one_item":
				DescriptionText += " needed to buy this";
				break;
			case "buy_all_item":
				DescriptionText += " needed for the items";
				break;
			case "restock_guest":
				DescriptionText += " needed to restock and serve this";
				break;
			case "rush_order_board_order":
				DescriptionText += " needed to rush this order";
				break;
			case "buy_slot":
				DescriptionText += " needed to buy this slot";
				break;
			case "buy_land":
				DescriptionText += " needed to unlock this land";
				break;
			case "currency_task":
				DescriptionText += " needed to complete this task";
				break;
			case "rush_generic":
				DescriptionText += " needed to rush this";
				break;
			default:
				DescriptionText += " needed";
				break;
			}
			// With no coin or gem shortfall, the description is emptied, and TitleText keeps
			// whatever value it had before.
			if (CoinAmount == 0 && GemAmount == 0) {
				DescriptionText = string.Empty;
			}
		}

		#region Override BaseViewModel methods
		protected override bool DoClose ()
		{
			UserModel.UserData.BuyPanelOpened = false;

			// BuyPanelOpened is cleared before the base close runs, and the UI-panel flag is reset
			// only if Init set up the UI process.
			base.DoClose ();
			if (_updateUI) {
				UpdateUIPanelOpened (false);
			}

			Debug.Log ("DoClose");
			if (TryShowAds) {
				TryShowInterstitialAds ();
				TryShowAds = false;
			}
			// Always reports the close as handled, whether or not an ad was shown.
			return true;
		}

		/// <summary>
		/// Uses only the first configured AdColony zone. It returns false when the service cannot
		/// be resolved or has no video for that zone, and true once ShowVideoAd has been called.
		/// </summary>
		private bool ShowVideoAds ()
		{
			var bAdOk = false;
			var zoneId = EvdaFenApplicationDetails.CurrentDetails.AdColonyInfo.ZoneIds [0];

			IAdColonyService adService = null;
			if (Mvx.TryResolve<IAdColonyService> (out adService)) {
				if (adService.IsVideoAvailable (zoneId)) {
					bAdOk = true;
				}
			} else {
				Debug.Log ("Ad Colony not ok");
				return	false;
			}

			if (bAdOk) {
				adService.ShowVideoAd (zoneId);
				return true;
			}
			return false;
		}


		/// <summary>
		/// Skipped for users who have paid, and when the statistics service says ads cannot be
		/// shown yet. If an interstitial is ready, it is shown, the ad timer is reset and the next
		/// one is requested. Otherwise only a request is made. Any exception is swallowed, and
		/// every path returns false.
		/// </summary>
		private bool TryShowInterstitialAds ()
		{
			Debug.Log ("Trying to show ads");
			try{
				if (CustomerService.Instance.HasUserPay ()) {
					return false;
				}
				var idList = new string[] {"TEST_DEVICE_ID_PLACEHOLDER"};
				Prime31.AdMob.setTestDevices (idList);

				if (!Mvx.Resolve<IStatisticsService> ().CanShowAds ()) {

					return false;
				}



				if (Prime31.AdMob.isInterstitalReady () == true) {
					Prime31.AdMob.displayInterstital ();                    
					Mvx.Resolve<IStatisticsService> ().ResetTimer ();

					var unitid = string.Empty;
					unitid = EvdaFenApplicationDetails.CurrentDetails.AdmobInfo.AdUnitIds [0];
					Debug.Log ("Admob not ok");
					Prime31.AdMob.requestInterstital (unitid, string.Empty);
				} else {
					var unitid2 = string.Empty;
					unitid2 = EvdaFenApplicationDetails.CurrentDetails.AdmobInfo.AdUnitIds [0];
					Debug.Log ("Admob not ok");
					AdMob.requestInterstital (unitid2, string.Empty);                               
				}
			}catch(System.Exception){
			}
			return false;
		}


		#endregion

		#region Commands
		private ICommand _selectIapProductCommand;

		public ICommand SelectIapProductCommand {
			get {
				return _selectIapProductCommand ?? (_selectIapProductCommand = new MvxCommand<string> (SelectIapProduct));
			}
		}

		private void SelectIapProduct (string productType)
		{            
			// "Ad" is a special product type. It plays a video instead of switching the list, and
			// on success grants one gem through the same path used for a sale: PurchaseProduct,
			// sound, income record, EarnGem and commit.
			if (productType == "Ad") {
				var showOK = ShowVideoAds ();
				if (showOK) {
					// 目前廣告影片後給一個gem
					PurchaseProduct = new IapProduct{ Amount = 1, Type = "gem" };
					IMvxSound.Play ("BuyGem");
					UserModel.UpdateUserIncomeRecord ("gem", "watch_video", 1);
					UserModel.EarnGem (1, "VideoAd", string.Empty);
					UserModel.CommitDatabase ();
				} else {
					Debug.Log ("No ads available");

					var alertParameters = new AlertViewModel.Parameters ();
					alertParameters.Message = "No Video Ads Available. Please Check back later.";
					alertParameters.ConfirmButtonText = "OK";
					ShowViewModel<AlertViewModel> (alertParameters, false);
				}
				return;
			}

			// Re-selecting the current type only re-raises the property change and keeps the
			// existing list and row view models.
			if (SelectedProductType == productType) {
				SelectedProductType = productType;
				return;
			}
			SelectedProductType = productType;
			List = new ObservableCollection<IapProductElementViewModel> (UserModel.IapProductList.Where (x => x.Type == SelectedProductType).Select (x => CreateViewModel (x)));
		}
		#endregion


		private void OnProductPurchased (IapMessage message)
		{
			// Cleared before anything else, so that a failed or successful result both let the
			// user try another purchase.
			PurchaseBlocked = false;

			Debug.Log ("OnProduct purchased!!!!!!");
			if (message.Success) {
				// Marking the user as paying makes later TryShowInterstitialAds calls return
				// early.
				CustomerService.Instance.SetHasUserPay ();

				// PurchaseProduct is looked up by the returned Sku, and its Type picks the coin or
				// gem sound. Other types play only the voice-over.
				PurchaseProduct = UserModel.GetIapProduct (message.Sku);
				if (PurchaseProduct.Type == "coin") {
					IMvxSound.Play ("BuyCoin");
				} else if (PurchaseProduct.Type == "gem") {
					IMvxSound.Play ("BuyGem");
				}
				IVoiceOverService.Play ("makeiap");
			} else {

				// On failure, the alert's button click only drops the subscription, and the panel
				// then tries an interstitial ad.
				_onButtonClickedToken = this.Subscribe<ButtonClickMessage> (ConfirmAlertMessage);
				var alertParameters = new AlertViewModel.Parameters ();
				alertParameters.Message = "Sorry, Purchase failed.";
				alertParameters.ButtonTexts = "OK";
				ShowViewModel<AlertViewModel> (alertParameters, false);
				PurchaseProduct = null;
				TryShowInterstitialAds ();
			}
		}

		/// <summary>
		/// Taps are ignored while a purchase is in flight. Offline, the alert's button triggers a
		/// connection test. If the store is unavailable, the button retries initialisation. Only
		/// when both checks pass is the start logged and the block set, before calling the store,
		/// so repeat taps do nothing until OnProductPurchased runs.
		/// </summary>
		public void Purchase (string sku)
		{
			Debug.LogError ("Purchasing:" + sku);
			if (PurchaseBlocked) {
				return;
			}

			var iapService = Mvx.Resolve<IIapService> ();
			if (!HttpRequest.IsInternetConnectionAvailable) {
				_onButtonClickedToken = this.Subscribe<ButtonClickMessage> (TestInternetConnection);
				var alertParameters = new AlertViewModel.Parameters ();
				alertParameters.Message = "Please check your internet connection.";
				alertParameters.ButtonTexts = "OK";
				ShowViewModel<AlertViewModel> (alertParameters, false);
				return;
			}
			if (!iapService.Available) {
				Debug.LogError ("iapModle not available!!!!");
				_onButtonClickedToken = this.Subscribe<ButtonClickMessage> (RetryInitIap);
				var alertParameters = new AlertViewModel.Parameters ();
				alertParameters.Message = "There's an error, please retry.";
				alertParameters.ButtonTexts = "OK";
				ShowViewModel<AlertViewModel> (alertParameters, false);
				return;
			}

			InvokeOnMainThread (() => {
				Mvx.Resolve<IStatisticsService> ().LogIAP (sku, IapState.IapStart, IapType.IapNormal, null);
			});
			PurchaseBlocked = true;
			iapService.Purchase (sku);
		}

		/// <summary>
		/// The alert handlers unsubscribe first, so each acts on one click only.
		/// </summary>
		private void ConfirmAlertMessage (ButtonClickMessage message)
		{
			if (_onButtonClickedToken != null)
				Unsubscribe (_onButtonClickedToken);
		}

		private void TestInternetConnection (ButtonClickMessage message)
		{
			if (_onButtonClickedToken != null)
				Unsubscribe (_onButtonClickedToken);
			HttpRequest.TestInternetConnection ();
		}

		/// <summary>
		/// Initialises the store only if needed, then registers every SKU in IapProductList, across
		/// all product types. If initialisation still fails, nothing is registered.
		/// </summary>
		private void RetryInitIap (ButtonClickMessage message)
		{
			if (_onButtonClickedToken != null)
				Unsubscribe (_onButtonClickedToken);
			var iapService = Mvx.Resolve<IIapService> ();
			if (!iapService.Inited) {
				iapService.Init (String.Empty);
			}
			if (iapService.Inited) {
				// IapProductList
				iapService.RegisterProducts (UserModel.IapProductList.Select (x => x.Sku).ToArray ());
			}

		}

		#region Commands
		private ICommand _closeSuccessPanelCommand;

		public ICommand CloseSuccessPanelCommand {
			get {
				return _closeSuccessPanelCommand ?? (_closeSuccessPanelCommand = new MvxCommand (DoCloseSuccessPanel));
			}
		}

		/// <summary>
		/// Clearing PurchaseProduct raises its change notification, which bound views can use to
		/// close the success display.
		/// </summary>
		public void DoCloseSuccessPanel ()
		{
			Debug.Log ("Do Close Success panel");
			PurchaseProduct = null;
		}
		#endregion
	}
}
