/*
 * Shows the quest list as a modal panel. ViewDidLoad binds the collection view and the backdrop to
 * QuestPanelViewModel, can park the container off-screen, and then waits for the list's paging and
 * progress events before sliding it in and running UpdateGameCommand. Each list handler
 * unsubscribes itself, so it runs at most once. With an empty list the handlers are called
 * directly instead of being awaited. Closing fades and slides the panel out, and CloseCommand runs
 * only after the fade finishes.
 */
using System;
using Cirrious.CrossCore.Core;
using Cirrious.CrossCore.Unity.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Unity.Views;
using Cirrious.MvvmCross.Unity.Views;
using Cirrious.MvvmCross.ViewModels;
using LanteFen.ViewModels;
using UnityEngine;

namespace LanteFen.Views.UserInterfaces
{
    [MvxUnityView("Views/UserInterfaces/QuestPanelView")]
    public class QuestPanelView : BaseCollectionViewController, IMvxModalUnityView
    {
        public UIButton CloseButton;

        public UISprite BlackBase;

        public GameObject QuestContainer;

        public UICollectionView QuestList;

        /// <summary>
        /// Narrows the base ViewModel to this panel's type; the cast throws if a view model of
        /// another type is assigned.
        /// </summary>
        public new QuestPanelViewModel ViewModel {
            get { return (QuestPanelViewModel)base.ViewModel; }
            set { base.ViewModel = value; }
        }

        protected override void ViewDidLoad ()
        {
            base.ViewDidLoad ();

            var set = this.CreateBindingSet<QuestPanelView, QuestPanelViewModel> ();

            // The source wraps QuestList and is set as its Source, so the binding below feeds the
            // items of vm.QuestList into the list through it.
            var dataSource = new MvxCollectionViewSource (QuestList);
            QuestList.Source = dataSource;

            set.Bind(dataSource).To(vm => vm.QuestList);
            
            UIEventListener.Get (CloseButton.gameObject).onClick += OnCloseButtonClick;

            set.Bind(BlackBase.gameObject).To(vm=>vm.ShowBlackBase);
           
            // Parks the container 370 units below its resting position with a transparent
            // backdrop; OnQuestList_EndAsyncPaging later tweens them back to the origin and to 0.5
            // alpha.
            if(ViewModel.AnimatePanel)
            {
                QuestContainer.transform.localPosition = new Vector3(0, -370f, 0);
                BlackBase.alpha = 0;
            }
            // With items, the intro waits for the list's own events; with an empty list the
            // handlers are called at once, and the slide-in only when AnimatePanel is set.
            if(ViewModel.QuestList.Count>0)
            {
                QuestList.EndAsyncPaging += OnQuestList_EndAsyncPaging;
                QuestList.ProgressCompleted += OnQuestList_ProgressCompleted;
            }
            else
            {
                if(ViewModel.AnimatePanel)
                    OnQuestList_EndAsyncPaging(this, null);
                OnQuestList_ProgressCompleted(this, null);
            }
            set.Apply();
        }

        private void OnQuestList_EndAsyncPaging (object sender, EventArgs e)
        {
            // Unsubscribes first so the intro runs only once, even if paging ends again.
            QuestList.EndAsyncPaging -= OnQuestList_EndAsyncPaging;
            if(ViewModel.AnimatePanel==true)
            {
               
                // Paging is paused while the container slides from -370 to 0 with an EaseOutBack
                // overshoot of 0.6 and is resumed in OnComplete; on this path UpdateGameCommand is
                // left to ProgressCompleted.
                QuestList.AsyncPause=true;
                TweenAlpha.Begin(BlackBase.gameObject,0.4f,0.5f);
                Holoville.HOTween.HOTween.To(QuestContainer.transform, 0.4f, new Holoville.HOTween.TweenParms().Prop("localPosition", new Vector3(0,0,0)).Ease(Holoville.HOTween.EaseType.EaseOutBack, 0.6f)
                .OnComplete(data=>{QuestList.AsyncPause=false;}));
            }
            else
            {
                BlackBase.alpha = 0.5f;
                // Removing the ProgressCompleted handler before the update keeps UpdateGameCommand
                // from running a second time from that event.
                QuestList.ProgressCompleted-=OnQuestList_ProgressCompleted;
                ViewModel.UpdateGameCommand.Execute(null);
            }
        }

        private void OnQuestList_ProgressCompleted (object sender, EventArgs e)
        {
            QuestList.ProgressCompleted -= OnQuestList_ProgressCompleted;
            ViewModel.UpdateGameCommand.Execute(null);
        }

        private void OnCloseButtonClick (GameObject go)
        {            
            // The click handler is removed right after the sound, so further clicks cannot start a
            // second close animation or run CloseCommand twice.
            ViewModel.IMvxSound.Play ("ClosePanel");

            UIEventListener.Get (CloseButton.gameObject).onClick -= OnCloseButtonClick;

            TweenAlpha.Begin(BlackBase.gameObject,0.3f,0);

            // The 150-unit slide over 0.2s and the panel fade over 0.3s run together; CloseCommand
            // waits for the longer fade, which expects a UIPanel on QuestContainer.
            Holoville.HOTween.HOTween.To(QuestContainer.transform, 0.2f, new Holoville.HOTween.TweenParms().Prop("localPosition", new Vector3(0,-150f,0)));
            Holoville.HOTween.HOTween.To(QuestContainer.GetComponent<UIPanel>(), 0.3f, new Holoville.HOTween.TweenParms().Prop("alpha", 0.0f).OnComplete(data=>{ViewModel.CloseCommand.Execute(null);}));
        }

        protected override void Dispose (bool disposing)
        {
            if (disposing) 
            {
                // Removing a handler that has already removed itself does nothing for C# events,
                // so this holds whichever handlers have run.
                QuestList.EndAsyncPaging -= OnQuestList_EndAsyncPaging;
                QuestList.ProgressCompleted -= OnQuestList_ProgressCompleted;
                UIEventListener.Get (CloseButton.gameObject).onClick -= OnCloseButtonClick;
            }
            base.Dispose (disposing);
        }
        
    }
}
