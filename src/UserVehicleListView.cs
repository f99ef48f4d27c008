/*
 * Shows the user's vehicles as a collection: after the base view loads, a collection view source
 * is attached to the List collection view and bound to the view model's List property.
 */
using Cirrious.CrossCore.Unity.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Unity.Views;
using Cirrious.MvvmCross.Unity.Views;
using LanteFen.ViewModels;

[MvxUnityView("Views/UserVehicleListView")]
public class UserVehicleListView : BaseCollectionViewController
{
	public UICollectionView List;

	public new UserVehicleListViewModel ViewModel
	{
		get { return (UserVehicleListViewModel)base.ViewModel; }
		set { base.ViewModel = value; }
	}

	protected override void ViewDidLoad ()
	{
		base.ViewDidLoad ();

		var source = new MvxCollectionViewSource (List);
		List.Source = source;
		this.CreateBinding (source)
			.To<UserVehicleListViewModel> (vm => vm.List)
			.Apply ();
	}
}
