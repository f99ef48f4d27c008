/*
 * Binds a factory-slot cell to its view model once a data context arrives, showing the item, lock
 * state and gem rush cost. It then weakly subscribes to two properties: a GetPosition change makes
 * the cell send its item sprite's world position back through ViewModel.SetPosition, while an
 * AnimStartPosition change only logs.
 */
using EvdaFen.MvvmCross.Binding.Unity.Views; 
using LanteFen.ViewModels; 
using Cirrious.CrossCore.WeakSubscription; 
using System.ComponentModel; 
using Cirrious.MvvmCross.Binding.BindingContext; 
using UnityEngine; 

namespace LanteFen.Views {
	public class UserFactorySlotView : BaseCollectionViewCell { 
		public new UserFactorySlotViewModel ViewModel { 
			get { return (UserFactorySlotViewModel) base.ViewModel; } 
			set { base.ViewModel = value; } 
		} 

		public GameObject FactorySlotContainer;
		public GameObject UnlockContainer;
		public UISprite AvailableSprite;
		public UISprite ItemSprite;
		public UIButton GemButton;
		public UILabel RushGemLabel; 

		protected override void Awake() { 
			base.Awake();

			// Binding is deferred because BindFactorySlot dereferences ViewModel, which is not set
			// yet during Awake.
			this.DelayBind(BindFactorySlot); 

		}


		void StartAnimate(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
			UnityEngine.Debug.Log("Start Animation");
		}

		void SetPosition(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
			UnityEngine.Debug.Log("My position:"+ItemSprite.transform.position);
			ViewModel.SetPosition(ItemSprite.transform.position);
		}

		public GameObject EffectPrefab;

		
		void BindFactorySlot() { 
			var set = this.CreateBindingSet<UserFactorySlotView, UserFactorySlotViewModel>(); 
			set.Bind(GemButton).To(vm => vm.SpendGemCommand); 
			set.Bind(ItemSprite).To(vm => vm.Item.ItemSpriteName); 
			set.Bind(ItemSprite.gameObject).To(vm => vm.Item).WithConversion(Converters.NotNull, null); 
			// AvailableSprite and UnlockContainer test the same status string in opposite ways, so
			// "locked" shows the unlock container and any other status shows the available sprite.
			set.Bind(AvailableSprite.gameObject).To(vm => vm.UserFactorySlot.Status).WithConversion(Converters.NotEqualTo, "locked"); 
			set.Bind(UnlockContainer).To(vm => vm.UserFactorySlot.Status).WithConversion(Converters.EqualTo, "locked"); 
			// This binding is a text expression on FactorySlot.BuyGem rather than a lambda, so
			// renaming that property is not caught at compile time.
			set.Bind(RushGemLabel).To("Format('[gem] {0}', FactorySlot.BuyGem)");
  		set.Bind(FactorySlotContainer).To(vm => vm.ShowFactorySlot); 

			set.Apply();

			AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.AnimStartPosition,
			                                      StartAnimate));
			AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.GetPosition,
			                                      SetPosition));
		} 
	} 
}
