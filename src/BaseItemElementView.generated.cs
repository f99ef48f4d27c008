/*
 * Holds the widget references that the binding partial reads; ItemButton and TickIcon may be left
 * null, which skips their bindings.
 */
using System;
using Cirrious.CrossCore.Converters;
using Cirrious.MvvmCross.Binding.BindingContext;
using UnityEngine;
using Object = UnityEngine.Object;
using EvdaFen.MvvmCross.Binding.Unity.Views;
using LanteFen.Models;
using LanteFen.Models.DB;
using LanteFen.Messages;
using LanteFen.ViewModels;

public abstract partial class BaseItemElementView : BaseCollectionViewCell
{
	public UIButton ItemButton;
	public UISprite ItemSprite;
	public UILabel ItemQuantityLabel;
	public UISprite TickIcon;
}
