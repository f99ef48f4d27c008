/*
 * Shows the user's coin and gem totals and lets their buttons raise add-currency commands.
 * ViewDidLoad binds the labels, commands, button enabled state and button objects, then weakly
 * subscribes to both totals. On each change a handler subtracts old from new and, unless the total
 * dropped, pulses the matching icon up and back down.
 */
using System.ComponentModel;
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Unity.Views;
using LanteFen.ViewModels;
using UnityEngine;

namespace LanteFen.Views { 
   [MvxUnityView("Views/UserInterfaces/UserCurrencyOverlayView")]
   public class UserCurrencyOverlayView : BaseCollectionViewController {
      public new UserCurrencyOverlayViewModel ViewModel { 
         get { return (UserCurrencyOverlayViewModel)base.ViewModel; } 
         set { base.ViewModel = value; } 
      } 

      public UIButton CoinButton; 
      public UIButton GemButton; 
      public GameObject CoinIcon; 
      public GameObject GemIcon; 
      public UILabel TotalCoinLabel; 
      public UILabel TotalGemLabel; 
      
      protected override void ViewDidLoad() { 
         base.ViewDidLoad(); 
         var set = this.CreateBindingSet<UserCurrencyOverlayView, UserCurrencyOverlayViewModel>(); 
         // N0 adds thousands separators and drops decimals, so 12345 shows as 12,345 under an
         // English culture.
         set.Bind(TotalCoinLabel).To(vm => vm.UserCoin).WithConversion(Converters.StringFormat, "{0:N0}"); 
         set.Bind(TotalGemLabel).To(vm => vm.UserGem).WithConversion(Converters.StringFormat, "{0:N0}"); 
         set.Bind(CoinButton).To(vm => vm.AddCoinCommand); 
         set.Bind(GemButton).To(vm => vm.AddGemCommand); 
         // Each button is bound twice: the command decides what a click does, while IsCheatEnabled
         // alone decides whether the button is enabled.
         set.Bind(CoinButton).For(v => v.enabled).To(vm => vm.IsCheatEnabled);
         set.Bind(GemButton).For(v => v.enabled).To(vm => vm.IsCheatEnabled);
         set.Bind(CoinButton.gameObject).To(vm => vm.ShowDisplay); 
         set.Bind(GemButton.gameObject).To(vm => vm.ShowDisplay); 
         set.Apply(); 
         // The handlers cast to PropertyChangedExtendedEventArgs<int>, so the view model must
         // raise changes with old and new values; plain event args would fail the cast.
         AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.UserCoin, OnUserCoinChanged)); 
         AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.UserGem, OnUserGemChanged)); 
      } 

      void OnUserCoinChanged(object sender, PropertyChangedEventArgs e) { 
         var arg = (PropertyChangedExtendedEventArgs<int>)e; 
         var oldValue = (int)arg.OldValue; 
         var newValue = (int)arg.NewValue; 
         var voucherDiff = newValue - oldValue; 
         
         // Zero counts as growth: 1000 to 1250 and 1000 to 1000 both pulse, while 1000 to 900 does
         // not. The icon grows to 1.15 in 0.1 s, then the finish callback shrinks it back to 1.
         if (voucherDiff >= 0) { 
            var tween = TweenScale.Begin(CoinIcon.gameObject, 0.1f, new Vector3(1.15f, 1.15f, 1.0f)); 
            EventDelegate.Set(tween.onFinished, () => { 
               TweenScale.Begin(CoinIcon.gameObject, 0.1f, new Vector3(1.0f, 1.0f, 1.0f)); 
            }); 
         } 
      } 

      void OnUserGemChanged(object sender, PropertyChangedEventArgs e) { 
         var arg = (PropertyChangedExtendedEventArgs<int>)e; 
         var oldValue = (int)arg.OldValue; 
         var newValue = (int)arg.NewValue; 
         var keyDiff = newValue - oldValue; 
         
         if (keyDiff >= 0) { 
            var tween = TweenScale.Begin(GemIcon.gameObject, 0.1f, new Vector3(1.15f, 1.15f, 1.0f)); 
            EventDelegate.Set(tween.onFinished, () => { 
               TweenScale.Begin(GemIcon.gameObject, 0.1f, new Vector3(1.0f, 1.0f, 1.0f)); 
            }); 
         } 
      } 
   } 
}
