/*
 * Presents a completed quest's rewards in a modal. Labels and icon visibility are bound to
 * QuestRewardPanelViewModel, the icons with positive rewards are laid out in a row, and the panel
 * starts hidden at 0.8 scale. ViewDidAppear pops it in after a short delay. Once the scale
 * settles, it wires the Done button, plays the completion sound and runs UpdateGameCommand. Done
 * fades and slides the panel out before CloseCommand, and Update spins three effect objects every
 * frame.
 */
using Cirrious.CrossCore.Core;
using Cirrious.CrossCore.Unity.Views;
using Cirrious.CrossCore.Converters;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Unity.Views;
using Cirrious.MvvmCross.Unity.Views;
using Cirrious.MvvmCross.ViewModels;
using LanteFen.ViewModels;
using UnityEngine;

namespace LanteFen.Views.UserInterfaces
{
    [MvxUnityView ("Views/UserInterfaces/QuestRewardPanelView")]    
    public class QuestRewardPanelView : BaseCollectionViewController ,IMvxModalUnityView
    {
        public UILabel QuestTitleLabel;

        public UIButton DoneButton;

        public UILabel GemRewardLabel;
        
        public UILabel CoinRewardLabel;

        public UILabel XpRewardLabel;

        public GameObject GemReward;

        public GameObject CoinReward;
        
        public GameObject XpReward;

        public GameObject RotateEffect1;

        public GameObject RotateEffect2;

        public GameObject RotateEffect3;

        public UIPanel QuestRewardPanel;

        public UIPanel BlackBase;

        public new QuestRewardPanelViewModel ViewModel 
        {
            get { return (QuestRewardPanelViewModel)base.ViewModel; }
            set{ base.ViewModel = value; }
        }
        protected override void ViewDidLoad ()
        {
            base.ViewDidLoad ();

            var set = this.CreateBindingSet<QuestRewardPanelView, QuestRewardPanelViewModel> ();

            set.Bind(QuestTitleLabel).To(vm=>vm.TitleText);

            set.Bind(GemRewardLabel).To(vm=>vm.RewardGem);

            set.Bind(CoinRewardLabel).To(vm=>vm.RewardCoin);

            set.Bind(XpRewardLabel).To(vm=>vm.RewardXp);

            // Each icon's GameObject binding goes through Converters.GreaterThan with parameter 0
            // and is driven by the same reward value as its label.
            set.Bind (GemReward).To(vm=>vm.RewardGem).WithConversion(Converters.GreaterThan, 0);

            set.Bind (CoinReward).To(vm=>vm.RewardCoin).WithConversion(Converters.GreaterThan, 0);

            set.Bind (XpReward).To(vm=>vm.RewardXp).WithConversion(Converters.GreaterThan, 0);

            set.Apply ();

            // Icons with positive rewards are packed left to right from x = -40 in 77-unit steps,
            // skipping zero rewards: gem and XP only puts the gem at -40 and XP at 37, and all
            // three give -40, 37 and 114.
            float startPos = -40f;

            float step = 77f;

            if(ViewModel.RewardGem>0)
            {
                GemReward.transform.localPosition = new Vector3(startPos,0,0);
                startPos+=step;
            }
            if(ViewModel.RewardCoin>0)
            {
                CoinReward.transform.localPosition = new Vector3(startPos, 0f,0f);
                startPos+=step;
            }
            if(ViewModel.RewardXp>0)
            {
                XpReward.transform.localPosition = new Vector3(startPos,0,0);
            }

            // When a dynamic quest is set, the backdrop starts fully transparent; ViewDidAppear
            // fades it to 0.5 in either case.
            if(ViewModel.UserDynamicQuest!=null)
            {
                BlackBase.alpha=0;
            }

            // The 0.8 scale and the inactive state are the starting point for the pop-in animation
            // in ViewDidAppear.
            QuestRewardPanel.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
            QuestRewardPanel.gameObject.SetActive(false);
        }

        public override void ViewDidAppear (bool animated)
        {
            base.ViewDidAppear (animated);
            // Timeline: wait 0.2s, then activate the panel and fade the backdrop to 0.5 over 0.3s,
            // scale to 0.98 over 0.25s with a strong EaseOutBack overshoot, then scale to 1.0 over
            // 0.05s.
            Holoville.HOTween.Sequence s = new Holoville.HOTween.Sequence();
            s.AppendInterval(0.2f);
            s.AppendCallback(()=>{ QuestRewardPanel.gameObject.SetActive(true); TweenAlpha.Begin(BlackBase.gameObject, 0.3f, 0.5f); TweenAlpha.Begin(BlackBase.gameObject, 0.3f, 0.5f); 
                    // The Done handler is attached only in the final OnComplete, so the panel
                    // cannot be dismissed before it has fully popped in; the sound and
                    // UpdateGameCommand fire at the same moment.
                    Holoville.HOTween.HOTween.To(QuestRewardPanel.transform, 0.25f, new Holoville.HOTween.TweenParms().Prop("localScale", new Vector3(0.98f, 0.98f, 0.98f)).Ease(Holoville.HOTween.EaseType.EaseOutBack, 2.5f)
                    .OnComplete(data=>Holoville.HOTween.HOTween.To(QuestRewardPanel.transform, 0.05f, new Holoville.HOTween.TweenParms().Prop("localScale", new Vector3(1.0f, 1.0f, 1.0f)).OnComplete(data2=>{ UIEventListener.Get(DoneButton.gameObject).onClick += OnDoneButtonClick; ViewModel.IMvxSound.Play("QuestCompleted"); ViewModel.UpdateGameCommand.Execute(null); }))));
            });
            s.Play();
        }
        
        private void OnDoneButtonClick (GameObject go)
        {
            // Detaching first stops repeated clicks from starting more close tweens; the 0.2s
            // slide and the 0.3s alpha fade run together, and CloseCommand waits for the fade.
            UIEventListener.Get (DoneButton.gameObject).onClick -= OnDoneButtonClick;
            TweenAlpha.Begin (BlackBase.gameObject, 0.3f, 0);
            Holoville.HOTween.HOTween.To (QuestRewardPanel.transform, 0.2f, new Holoville.HOTween.TweenParms().Prop("localPosition", new Vector3 (0, -150f, 0)));
            Holoville.HOTween.HOTween.To(QuestRewardPanel, 0.3f, new Holoville.HOTween.TweenParms().Prop("alpha", 0f).OnComplete(data=> { ViewModel.CloseCommand.Execute (null); }));
        }

        protected override void Dispose (bool disposing)
        {
            if (disposing) 
            {
              
            }
            base.Dispose (disposing);
        }

        /// <summary>
        /// Unity calls this every frame while the component is enabled; each effect turns 2 degrees
        /// per frame with decreasing z, so the spin speed follows the frame rate.
        /// </summary>
        void Update()
        {
            RotateEffect1.transform.localEulerAngles = new Vector3(0, 0, RotateEffect1.transform.localEulerAngles.z-2f);
            RotateEffect2.transform.localEulerAngles = new Vector3(0, 0, RotateEffect2.transform.localEulerAngles.z-2f);
            RotateEffect3.transform.localEulerAngles = new Vector3(0, 0, RotateEffect3.transform.localEulerAngles.z-2f);
        }



    }
}
