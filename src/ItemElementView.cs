/*
 * Marks an item element whose owned quantity is below the required quantity, by activating the
 * ItemBackground object in that case.
 */
using System.Collections.Generic;
using Cirrious.MvvmCross.Binding.BindingContext;
using LanteFen.ViewModels;
using UnityEngine;

public class ItemElementView : BaseItemElementView
{
	public GameObject ItemBackground;

	public ItemElementView()
	{
	}

	public LanteFen.ViewModels.ItemElementViewModel ViewModel
	{ 
		get { return (LanteFen.ViewModels.ItemElementViewModel)base.ViewModel; }
		set
		{
			base.ViewModel = value; 
		}
	}

	protected override void Awake ()
	{
		base.Awake();

		this.DelayBind(()=>
		               {
			// The binding is added only when ItemBackground is assigned, and only after the view
			// model is ready.
			if (ItemBackground != null){
				this.AddBindings(new Dictionary<object, string> { { ItemBackground, "active If(UserItem.Quantity < RequireQuantity, true, false)" } });
			}
		});
	}
}
