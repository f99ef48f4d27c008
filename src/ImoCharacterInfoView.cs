/*
 * Character info view that only subclasses CharacterInfoView and adds no behaviour of its own.
 */
using LanteFen.ViewModels;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Unity.Views;
using Cirrious.CrossCore;

public class ImoCharacterInfoView : CharacterInfoView
{
	public ImoCharacterInfoView()
	{
	}
}
