/*
 * Typed view for a house structure: reuses StructureView unchanged and exposes its view model cast
 * to HouseViewModel.
 */
using LanteFen.ViewModels;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Unity.Views;
using Cirrious.CrossCore;

public class HouseView : StructureView
{
	public HouseView()
	{
	}

	public new HouseViewModel ViewModel
	{
		get { return (HouseViewModel)base.ViewModel; }
		set { base.ViewModel = value; }
	}

	protected override void Awake()
	{
		base.Awake();
	}
}
