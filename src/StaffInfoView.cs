/*
 * A staff variant of CharacterInfoView that adds no members of its own, so all of its behaviour
 * comes from the base class.
 */
using Cirrious.MvvmCross.Unity.Views;using Cirrious.MvvmCross.Views;using Cirrious.MvvmCross.ViewModels;
using UnityEngine;
using Cirrious.CrossCore.Converters;
using LanteFen.ViewModels;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.ExtensionMethods.WeakSubscription;

using System.Linq.Expressions; //For binding only

public class StaffInfoView: CharacterInfoView
{
	public StaffInfoView() : base() {	}

}
