/*
 * Narrows the inherited ViewModel to StructureElementViewModel with a cast on each read, so a
 * non-null view model of another type throws.
 */
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Unity.Views;
using LanteFen.ViewModels;
using Cirrious.CrossCore.WeakSubscription;
using UnityEngine;

public class StructureElementView : BaseStructureElementView
{
	#region View model property
	public new StructureElementViewModel ViewModel
	{
		get { return (StructureElementViewModel)base.ViewModel; }
		set { base.ViewModel = value; }
	}
	#endregion
}
