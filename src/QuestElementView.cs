/*
 * Fills one quest row in a collection: task icons, title, thumbnail, new and ready markers, and a
 * completed/total task count. Binding waits, through DelayBind, until a view model is present. dbv
 * then binds fields, fills labels, and subscribes weakly to the count and finish properties. Last,
 * it adds the nearest ancestor panel's depth to the row's own panels.
 */
using Newtonsoft.Json.Linq;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using System.ComponentModel;
using EvdaFen.MvvmCross.Binding.Unity.Views;
using Cirrious.MvvmCross.Unity.Views;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Unity.Views;
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.Binding.BindingContext;

using LanteFen.ViewModels;
using LanteFen.Models.DB;
using LanteFen.Models;

using Cirrious.MvvmCross.Views;

public class QuestElementView :
	BaseCollectionViewCell
{
	public UIButton GoButton;
	public UITexture QuestThumbnail;

	public UILabel QuestTitleLabel;
	public UILabel QuestExtra;
	public UILabel TaskCountLabel;
	public GameObject NewQuestIndicator;
	public GameObject ReadyQuestIndicator;

	public UICollectionView QuestTaskList;

	public List<QuestTaskIconElementView> TaskIcon;
	public new QuestElementViewModel ViewModel {
		get {
			return base.ViewModel as QuestElementViewModel;
		}
		set {
			base.ViewModel = value;
		}
	}	
	protected override void Awake ()
	{
		base.Awake ();
		// dbv needs ViewModel, so it is deferred until the view model is set, not run in Awake.
		this.DelayBind (dbv);
	}
	
	private void OnGoButtonClick(GameObject go)
	{
		ViewModel.GoCommand.Execute (null);
	}

	/// <summary>
	/// The default parameters let this run directly for the first refresh and also serve as a
	/// property-changed handler.
	/// </summary>
	private void UpdateCanFinish(object sender = null, PropertyChangedEventArgs e = null)
	{
		this.ReadyQuestIndicator.SetActive(ViewModel.CanFinish);
	}
	
	private void UpdateTaskCount(object sender = null, PropertyChangedEventArgs e = null)
	{
		TaskCountLabel.text = string.Format("{0} of {1}", ViewModel.CompleteTaskCount, ViewModel.TotalTaskCount);
	}

	protected override void Dispose (bool disposing)
	{
		if(disposing)
		{
			UIEventListener.Get (GoButton.gameObject).onClick -= OnGoButtonClick;
		}
		
		base.Dispose (disposing);
	}
	
	private void dbv()
	{
		var bind = this.CreateBindingSet<QuestElementView, QuestElementViewModel> ();
	    var boolean = false;
	    // Spreads tasks over the fixed icon slots. With 3 icons and 1 task, slot 0 shows the task,
	    // slot 1 gets one empty view model, and slot 2 gets null. When there are as many tasks as
	    // icons or more, extra tasks get no slot.
	    for(int i = 0; i < TaskIcon.Count; i++)
	    {
	    	if(i < ViewModel.QuestTaskList.Count)
	    	{
	    		TaskIcon[i].SyncViewModel(ViewModel.QuestTaskList[i]);
	    	}
	    	else if(ViewModel.QuestTaskList.Count < TaskIcon.Count && boolean == false)
	    	{
	    		TaskIcon[i].SyncViewModel(new QuestTaskIconElementViewModel(null));
	    		boolean = true;
	    	}
	    	else
	    	{
	    		TaskIcon[i].SyncViewModel(null);
	    	}
	    }
	    
		bind.Bind (QuestExtra)			.To (vm => vm.QuestManualLabel);
		
		
		// The thumbnail, title and new-quest marker are set only when a user quest exists.
		// Otherwise they keep their existing values.
		if(ViewModel.IUserQuest != null)
		{
			bind.Bind (QuestThumbnail)			.To (vm => vm.Character.IconPath);
			
			if(ViewModel.InitialSelbeTiaQuest == null)
			{
				QuestTitleLabel.text = ViewModel.QuestTitle;
			}
			else{
				QuestTitleLabel.text = ViewModel.InitialSelbeTiaQuest.QuestTitle;
				TaskCountLabel.gameObject.SetActive(false);
			}
	        
	        if(ViewModel.IUserQuest.NewQuest)
	        {
	        	NewQuestIndicator.SetActive(true);
	        }
	        else{
	        	NewQuestIndicator.SetActive(false);
	        }
		}
		
	    bind.Apply ();
	    
		UIEventListener.Get (GoButton.gameObject).onClick += OnGoButtonClick;

	    // Fills both fields once now, because the weak subscriptions below fire only on later
	    // changes.
	    UpdateTaskCount();
		UpdateCanFinish();
		
		// Each subscription is added as a disposable, so it is released along with the view.
		this.AddDisposable(ViewModel.WeakSubscribe(()=>ViewModel.CanFinish, UpdateCanFinish));
		this.AddDisposable(ViewModel.WeakSubscribe(()=>ViewModel.CompleteTaskCount, UpdateTaskCount));
		this.AddDisposable(ViewModel.WeakSubscribe(()=>ViewModel.TotalTaskCount, UpdateTaskCount));
		
		var parent = this.transform.parent;
		var parentPanel = (UIPanel)null;
		// Walks up the hierarchy and stops at the first ancestor that has a UIPanel. parentPanel
		// stays null if none is found.
		while(parent != null)
		{
			parentPanel = parent.GetComponent<UIPanel>();
			if(parentPanel == null)
			parent = parent.parent;
			else{
				break;
			}
		}
		
		if(parentPanel != null)
		{
			// The included-inactive flag (true) also covers hidden children, and the list includes
			// any panel on this object. With a parent depth of 5, a child panel at depth 2 becomes
			// 7, so the row draws above its container.
			var panel = GetComponentsInChildren<UIPanel>(true);
			for(int i = 0; i < panel.Length; i++)
			{
				panel[i].depth += parentPanel.depth;
			}
		}
	}
}
